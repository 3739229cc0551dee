// Replacement for JetBrains.Metadata's MetadataTypeUtil: queries on types (hierarchy, enums, element
// types) and generic substitution.
using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.Impl;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataTypeUtil
  {
    /// <summary>
    /// Replaces the owner's type parameters in <paramref name="type"/> with the owner's arguments:
    /// T of List&lt;T&gt; seen through List&lt;int&gt; gives int. An owner with no arguments (a
    /// definition) leaves the type as it is.
    /// </summary>
    [NotNull]
    public static IMetadataType SubstituteGenericArguments([NotNull] IMetadataType type, [NotNull] IMetadataClassType owner) =>
      owner.Arguments.Length == 0 ? type : Substitute(type, owner.Arguments);

    [NotNull]
    private static IMetadataType Substitute([NotNull] IMetadataType type, [NotNull] IMetadataType[] arguments)
    {
      switch (type)
      {
        case IMetadataClassType classType when classType.Arguments.Length > 0:
          return new MetadataClassType(classType.Type, classType.Arguments.Select(argument => Substitute(argument, arguments)).ToArray());
        case IMetadataArrayType arrayType:
          return new MetadataArrayType(Substitute(arrayType.ElementType, arguments), arrayType.Rank);
        case IMetadataPointerType pointerType:
          return new MetadataPointerType(Substitute(pointerType.Type, arguments));
        case IMetadataReferenceType referenceType:
          return new MetadataReferenceType(Substitute(referenceType.Type, arguments));
        case IMetadataTypeParameterReferenceType parameter when parameter.TypeParameter.TypeOwner != null && parameter.TypeParameter.Index < arguments.Length:
          return arguments[parameter.TypeParameter.Index];
        default:
          return type;
      }
    }

    /// <summary>
    /// The base class with this type's arguments put in; null for System.Object, interfaces and
    /// types that are no class type.
    /// </summary>
    [CanBeNull]
    public static IMetadataClassType GetBaseType([NotNull] IMetadataType type) =>
      type is IMetadataClassType classType && classType.Type.Base is { } baseType
        ? (IMetadataClassType) SubstituteGenericArguments(baseType, classType)
        : null;

    /// <summary>
    /// The interfaces the type declares it implements, with its arguments put in.
    /// </summary>
    [NotNull, ItemNotNull]
    public static IMetadataClassType[] GetInterfaces([NotNull] IMetadataClassType type) =>
      type.Type.Interfaces.Select(@interface => (IMetadataClassType) SubstituteGenericArguments(@interface, type)).ToArray();

    /// <summary>
    /// The definition of a class type instantiated with <paramref name="arguments"/>; throws for a
    /// type that is no class type.
    /// </summary>
    [NotNull]
    public static IMetadataType MakeGenericType([NotNull] this IMetadataType type, [NotNull] IMetadataType[] arguments) =>
      type is IMetadataClassType classType
        ? new MetadataClassType(classType.Type, arguments)
        : throw new InvalidOperationException($"{type} is not a class type");

    /// <summary>
    /// A class type without its arguments; any other type as it is.
    /// </summary>
    [NotNull]
    public static IMetadataType GetGenericTypeDefinition([NotNull] this IMetadataType type) =>
      type is IMetadataClassType classType ? classType.Type.ToClassType() : type;

    public static bool IsEqualTo([CanBeNull] this IMetadataType type, [CanBeNull] IMetadataType other) =>
      MetadataTypeComparer.Instance.Equals(type, other);

    public static bool IsValueType([NotNull] this IMetadataType type) => type is IMetadataClassType classType && classType.Type.IsValueType;

    public static bool IsEnum([NotNull] this IMetadataType type) =>
      type is IMetadataClassType classType && classType.Type.Base?.Type.FullyQualifiedName == "System.Enum";

    /// <summary>
    /// The type of an enum's instance field; null for a type that is no enum.
    /// </summary>
    [CanBeNull]
    public static IMetadataType GetUnderlyingEnumType([NotNull] this IMetadataType type) =>
      type.IsEnum() ? ((IMetadataClassType) type).Type.GetFields().FirstOrDefault(field => !field.IsStatic)?.Type : null;

    /// <summary>
    /// Whether the type is defined in the core library (mscorlib).
    /// </summary>
    public static bool IsRuntimeCoreLibType([NotNull] this IMetadataType type) =>
      type is IMetadataClassType classType && classType.Type.Assembly != null && ReferenceEquals(classType.Type.Assembly, classType.Type.Assembly.GetCorlib());

    /// <summary>
    /// The signature element type: primitives, string and object of the core library, arrays,
    /// pointers, by-refs and type parameters; End for any other class type.
    /// </summary>
    public static ElementType ToElementType([NotNull] this IMetadataType type)
    {
      switch (type)
      {
        case IMetadataArrayType arrayType:
          return arrayType.Rank == 1 ? ElementType.SzArray : ElementType.Array;
        case IMetadataPointerType _:
          return ElementType.Ptr;
        case IMetadataReferenceType _:
          return ElementType.ByRef;
        case IMetadataTypeParameterReferenceType parameter:
          return parameter.TypeParameter.TypeOwner != null ? ElementType.Var : ElementType.MVar;
        case IMetadataClassType classType when classType.Arguments.Length == 0 && type.IsRuntimeCoreLibType():
          switch (classType.Type.FullyQualifiedName)
          {
            case "System.Void": return ElementType.Void;
            case "System.Boolean": return ElementType.Boolean;
            case "System.Char": return ElementType.Char;
            case "System.SByte": return ElementType.I1;
            case "System.Byte": return ElementType.U1;
            case "System.Int16": return ElementType.I2;
            case "System.UInt16": return ElementType.U2;
            case "System.Int32": return ElementType.I4;
            case "System.UInt32": return ElementType.U4;
            case "System.Int64": return ElementType.I8;
            case "System.UInt64": return ElementType.U8;
            case "System.Single": return ElementType.R4;
            case "System.Double": return ElementType.R8;
            case "System.String": return ElementType.String;
            case "System.IntPtr": return ElementType.I;
            case "System.UIntPtr": return ElementType.U;
            case "System.Object": return ElementType.Object;
            case "System.TypedReference": return ElementType.TypedByRef;
          }
          return ElementType.End;
        default:
          return ElementType.End;
      }
    }
  }
}
