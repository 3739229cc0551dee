/*
 * Adapts a metadata reader type to the lite type interface used by the rest of MetadataLite. Each
 * member inspects the wrapped IMetadataType by kind. Class types supply members, generics, tokens,
 * attributes and accessibility; array, pointer and reference types supply element types and rank.
 * Related types and members are wrapped again through ToLite, and equality and hashing go through
 * MetadataTypeComparer, so two wrappers over equal types compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using MetadataLite.API;
using Mono.Debugging.Utils;

namespace MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps one IMetadataType and exposes it through IMetadataTypeLite; most members answer only for
  /// class-like types and fall back to empty, null, false or 0 otherwise.
  /// </summary>
  public class JetMetadataTypeLite : IMetadataTypeLite
  {
    public IMetadataType MetadataType { get; }

    internal JetMetadataTypeLite(IMetadataType metadataType)
    {
      MetadataType = metadataType;
    }

    /// <summary>
    /// Null when the reader reports no base type, which is what ends the walk in
    /// GetMethodsThroughHierarchy.
    /// </summary>
    public IMetadataTypeLite BaseType => MetadataTypeUtil.GetBaseType(MetadataType)?.ToLite();

    public IReadOnlyCollection<IMetadataTypeLite> ImplementedInterfaces
    {
      get
      {
        // A new list is built on every read; non-class types share the empty instance.
        if (MetadataType is IMetadataClassType classType)
        {
          return MetadataTypeUtil.GetInterfaces(classType).Select(i => i.ToLite()).ToList();
        }

        return EmptyList<IMetadataTypeLite>.Instance;
      }
    }

    /// <summary>
    /// This is an iterator, so the type check runs only when enumeration begins, and non-class
    /// types yield nothing. Each field is passed the class type it was read through.
    /// </summary>
    public IEnumerable<IMetadataFieldLite> GetFields()
    {
      if (MetadataType is IMetadataClassType classType)
      {
        var fields = classType.Type.GetFields();
        foreach (var field in fields)
        {
          yield return field.ToLite(classType);
        }
      }
    }

    public IEnumerable<IMetadataPropertyLite> GetProperties()
    {
      if (MetadataType is IMetadataClassType classType)
      {
        var properties = classType.Type.GetProperties();
        foreach (var property in properties)
        {
          yield return property.ToLite(classType);
        }
      }
    }

    /// <summary>
    /// Follows the same pattern as GetFields and GetProperties: each method is wrapped with the
    /// class type it was read through.
    /// </summary>
    public IEnumerable<IMetadataMethodLite> GetMethods()
    {
      if (MetadataType is IMetadataClassType classType)
      {
        var methods = classType.Type.GetMethods();
        foreach (var method in methods)
        {
          yield return method.ToLite(classType);
        }
      }
    }

    /// <summary>
    /// Arguments come from the constructed class type, while GenericParameters come from the
    /// definition's type parameters, so List&lt;int&gt; gives one argument and one parameter.
    /// </summary>
    public IMetadataTypeLite[] GenericArguments =>
      (MetadataType as IMetadataClassType)?.Arguments.Select(type => type.ToLite()).ToArray() ??
      EmptyArray<IMetadataTypeLite>.Instance;

    public int GenericParameterCount => (MetadataType as IMetadataClassType)?.Type.TypeParameters.Length ?? 0;

    /// <summary>
    /// Each type parameter becomes a type-parameter reference type so it can be wrapped like any
    /// other type.
    /// </summary>
    public IMetadataTypeLite[] GenericParameters =>
      (MetadataType as IMetadataClassType)
      ?.Type.TypeParameters.Select(parameter =>
        MetadataTypeFactory.CreateTypeParameterReferenceType(parameter, null, false).ToLite()).ToArray() ??
      EmptyArray<IMetadataTypeLite>.Instance;

    public IMetadataTypeLite DeclaringType
    {
      get
      {
        // A nested class type reports its enclosing type as a class type; top-level and non-class
        // types give null.
        var declaringTypeLite = (MetadataType as IMetadataClassType)?.Type.DeclaringType;
        return declaringTypeLite?.ToClassType().ToLite();
      }
    }

    public int MetadataToken
    {
      get
      {
        // Token exists only for class types; every other kind reports 0.
        var metadataToken = (int?) (MetadataType as IMetadataClassType)?.Type.Token.Value;
        return metadataToken ?? 0;
      }
    }

    public string FullName => MetadataType.FullName;

    /// <summary>
    /// Class types give the simple name from their type info; other kinds, such as arrays, fall
    /// back to FullName.
    /// </summary>
    public string ShortName
    {
      get
      {
        var classType = (MetadataType as IMetadataClassType)?.Type.Name;
        return classType ?? MetadataType.FullName;
      }
    }

    public string AssemblyQualifiedName => MetadataType.AssemblyQualifiedName;

    public bool IsEnum => MetadataType.IsEnum();

    public bool IsClass => ((MetadataType as IMetadataClassType)?.Type.IsClass) ?? false;

    public bool IsClassLike => MetadataType is IMetadataClassType;

    public bool IsArray => MetadataType is IMetadataArrayType;

    /// <summary>
    /// Throws instead of returning null, so callers should check IsEnum first.
    /// </summary>
    public IMetadataTypeLite EnumUnderlyingType
    {
      get
      {
        var underlyingEnumType = MetadataType.GetUnderlyingEnumType()?.ToLite();
        if (underlyingEnumType == null)
        {
          throw new InvalidOperationException("The type is not enum");
        }

        return underlyingEnumType;
      }
    }

    public bool IsCorLibType => MetadataType.IsRuntimeCoreLibType();

    /// <summary>
    /// IsPublic covers both top-level public and nested public types, and IsAssembly likewise
    /// covers top-level non-public and nested internal types. Without type info, every
    /// accessibility flag is false.
    /// </summary>
    public bool IsPublic => GetTypeInfo() is { } typeInfo && (typeInfo.IsPublic || typeInfo.IsNestedPublic);

    public bool IsPrivate => GetTypeInfo()?.IsNestedPrivate ?? false;

    public bool IsFamily => GetTypeInfo()?.IsNestedFamily ?? false;

    public bool IsFamilyAndAssembly => GetTypeInfo()?.IsNestedFamilyAndAssembly ?? false;

    public bool IsFamilyOrAssembly => GetTypeInfo()?.IsNestedFamilyOrAssembly ?? false;

    public bool IsAssembly => GetTypeInfo() is { } typeInfo && (typeInfo.IsNotPublic || typeInfo.IsNestedAssembly);

    [CanBeNull]
    private IMetadataTypeInfo GetTypeInfo()
    {
      return MetadataUtil.GetTypeInfoForMetadataType(MetadataType);
    }

    /// <summary>
    /// End means there is no direct element-type code, so the type is classed as ValueType or Class
    /// by whether it is a value type.
    /// </summary>
    public JetBrains.Metadata.Reader.API.ElementType GetMetadataElementType()
    {
      var elementType = MetadataType.ToElementType();
      if (elementType != JetBrains.Metadata.Reader.API.ElementType.End)
      {
        return elementType;
      }

      return MetadataType.IsValueType()
        ? JetBrains.Metadata.Reader.API.ElementType.ValueType
        : JetBrains.Metadata.Reader.API.ElementType.Class;
    }

    public IMetadataAssemblyLite Assembly
    {
      get
      {
        if (MetadataType is IMetadataClassType classType)
        {
          var assembly = classType.Type.Assembly;
          return assembly?.ToLite();
        }

        return default;
      }
    }

    /// <summary>
    /// Enum members are the static literal fields whose type equals the enum itself, which leaves
    /// out the instance field holding the underlying value.
    /// </summary>
    public IReadOnlyList<(string, ValueType)> GetEnumElements()
    {
      if (!IsEnum)
      {
        throw new InvalidOperationException("The type is not enum");
      }

      if (MetadataType is IMetadataClassType classType)
      {
        var elements = new List<(string, ValueType)>();
        var fields = classType.Type.GetFields().Where(field => field.IsStatic && field.IsLiteral && field.Type.IsEqualTo(MetadataType));
        foreach (var field in fields)
        {
          var elementValue = field.GetLiteralValue();
          elements.Add((field.Name, (ValueType) elementValue));
        }

        return elements;
      }

      // Reached only when IsEnum held but the type is not a class type.
      throw new InvalidOperationException("The type is not class to be enum");
    }

    public bool HasCustomAttribute(string attributeName)
    {
      var classTypeInfo = (MetadataType as IMetadataClassType)?.Type;
      return classTypeInfo?.HasCustomAttribute(attributeName) == true;
    }

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes
    {
      get
      {
        if (MetadataType is IMetadataClassType classType)
        {
          var attributeList = classType.Type.CustomAttributes;
          return attributeList.Select(attribute => attribute.ToLite()).ToList();
        }

        return EmptyList<IMetadataCustomAttributeLite>.Instance;
      }
    }

    /// <summary>
    /// Every argument must be a JetMetadataTypeLite; any other implementation makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] genericArguments)
    {
      return MetadataType.MakeGenericType(genericArguments.Select(lite => ((JetMetadataTypeLite) lite).MetadataType).ToArray()).ToLite();
    }

    /// <summary>
    /// This is a lifted comparison: for non-class types the null length compares as false, so both
    /// flags are false.
    /// </summary>
    public bool IsGenericType => (MetadataType as IMetadataClassType)?.Type.TypeParameters.Length > 0;

    public bool IsConstructedGenericType => (MetadataType as IMetadataClassType)?.Arguments.Length > 0;

    /// <summary>
    /// Example: List&lt;T&gt; has one parameter and no arguments, so it is a definition;
    /// List&lt;int&gt; has arguments, so it is not.
    /// </summary>
    public bool IsGenericTypeDefinition => IsGenericType && !IsConstructedGenericType;

    /// <summary>
    /// Non-class kinds return this wrapper unchanged.
    /// </summary>
    public IMetadataTypeLite GetGenericTypeDefinition()
    {
      if (MetadataType is IMetadataClassType)
      {
        return MetadataType.GetGenericTypeDefinition().ToLite();
      }

      return this;
    }

    /// <summary>
    /// Arrays give their element type, and pointer and by-ref types give the type they point or
    /// refer to; any other kind throws.
    /// </summary>
    public IMetadataTypeLite ElementType
    {
      get
      {
        if (MetadataType is IMetadataArrayType arrayType)
        {
          return arrayType.ElementType.ToLite();
        }

        if (MetadataType is IMetadataPointerType pointerType)
        {
          return pointerType.Type.ToLite();
        }

        if (MetadataType is IMetadataReferenceType referenceType)
        {
          return referenceType.Type.ToLite();
        }

        throw new InvalidOperationException("Type has no underlying element");
      }
    }

    public int ArrayRank
    {
      get
      {
        if (MetadataType is IMetadataArrayType arrayType)
        {
          // Non-arrays report 0, so a zero rank also means the type is not an array.
          return (int) arrayType.Rank;
        }

        return 0;
      }
    }

    public bool IsPointer => MetadataType is IMetadataPointerType;

    public bool IsByRef => MetadataType is IMetadataReferenceType;

    /// <summary>
    /// A type's member name is its full name, not ShortName.
    /// </summary>
    string IMetadataTypeMemberLite.Name => FullName;

    public bool IsSpecialName => (MetadataType as IMetadataClassType)?.Type.IsSpecialName == true;

    public bool IsRTSpecialName => (MetadataType as IMetadataClassType)?.Type.IsRuntimeSpecialName == true;

    /// <summary>
    /// Only another JetMetadataTypeLite can be equal; other implementations of the interface always
    /// compare false.
    /// </summary>
    public bool Equals(IMetadataTypeLite other)
    {
      return other is JetMetadataTypeLite jetTypeLite && Equals(jetTypeLite);
    }

    protected bool Equals(JetMetadataTypeLite other)
    {
      return MetadataTypeComparer.Instance.Equals(MetadataType, other.MetadataType);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // The exact runtime type must match, so instances of a subclass never equal this class.
      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((JetMetadataTypeLite) obj);
    }

    public override int GetHashCode()
    {
      // A null wrapped type hashes to 0 instead of reaching the comparer.
      if (MetadataType == null)
      {
        return 0;
      }
      return MetadataTypeComparer.Instance.GetHashCode(MetadataType);
    }

    public override string ToString()
    {
      return MetadataType.ToString();
    }
  }
}
