using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using MetadataLite.API.Formatting;

namespace MetadataLite.API
{
  /// <summary>
  /// Assemblies compare by equality. Both names may be null.
  /// </summary>
  public interface IMetadataAssemblyLite : IEquatable<IMetadataAssemblyLite>
  {
    /// <summary>
    /// Represents AssemblyName::Name
    /// </summary>
    [CanBeNull]
    string Name { get; }
    /// <summary>
    /// Represents AssemblyName::FullName
    /// </summary>
    [CanBeNull]
    string FullName { get; }
  }

  public interface IMetadataAttributeValueLite
  {
    [CanBeNull]
    IMetadataTypeLite Type { get; }
    /// <summary>
    /// Boxed constant value of the argument.
    /// </summary>
    object Value { get; }
  }

  /// <summary>
  /// Positional constructor arguments are listed apart from named field and property initializers.
  /// The constructor itself may be null.
  /// </summary>
  public interface IMetadataCustomAttributeLite
  {
    [CanBeNull]
    IMetadataMethodLite UsedConstructor { get; }
    IReadOnlyList<IMetadataAttributeValueLite> ConstructorArguments { get; }
    IReadOnlyList<IMetadataFieldInitializationLite> InitializedFields { get; }
    IReadOnlyList<IMetadataPropertyInitializationLite> InitializedProperties { get; }
  }

  public interface IMetadataEntityLite
  {
    /// <summary>
    /// Lets callers test for an attribute by name without walking CustomAttributes.
    /// </summary>
    bool HasCustomAttribute(string attributeName);

    IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes { get; }
  }

  public interface IMetadataFieldInitializationLite
  {
    IMetadataFieldLite Field { get; }
    IMetadataAttributeValueLite Value { get; }
  }

  public interface IMetadataFieldLite : IMetadataTypeMemberLite, IMetadataVisibilityFlagsOwner
  {
    /// <summary>
    /// Type of the field
    /// </summary>
    IMetadataTypeLite Type { get; }
    /// <summary>
    /// true if the field is static; otherwise, false.
    /// </summary>
    bool IsStatic { get; }

    /// <summary>
    /// true if the field is a literal; otherwise, false.
    /// </summary>
    bool IsLiteral { get; }

    /// <summary>
    /// Retrieves the value of a constant field.
    /// Returns boxed value given in declaration site of constant (as int literal, float literal, string literal, etc).
    /// </summary>
    [CanBeNull]
    object GetLiteralValue();
  }

  public interface IMetadataMethodLite : IMetadataTypeMemberLite, IMetadataVisibilityFlagsOwner, IEquatable<IMetadataMethodLite>
  {
    /// <summary>
    /// Method defined in this type (including base type for method defined in base type, etc)
    /// </summary>
    IMetadataTypeLite OwnerType { get; }

    /// <summary>
    /// The return type of the method modeled by the System.Reflection.MethodInfo. This type might be
    /// <see cref="MetadataEx.TypeSystem.IMetadataType.RTVoid"/> but never <c>null</c>
    /// </summary>
    IMetadataTypeLite ReturnType { get; }

    /// <summary>
    /// Signature parameters of the method, excluding the
    /// implicit <c>this</c> pointer
    /// </summary>
    IMetadataParameterLite[] Parameters { get; }

    /// <summary>
    /// Constructor ("new") or static constructor
    /// </summary>
    bool IsConstructor { get; }

    /// <summary>
    /// Static type member
    /// </summary>
    bool IsStatic { get; }

    bool IsVirtual { get; }

    /// <summary>
    /// Method hides a slot in the base type - ie, a new implementation ("shadows" or "hides" an inherited method per C#)
    /// </summary>
    bool IsNewSlot { get; }

    /// <summary>
    /// Method doesn't have implementation in this type
    /// </summary>
    bool IsAbstract { get; }

    /// <summary>
    /// True for constructed generic methods as well. Only a definition also has
    /// IsGenericMethodDefinition set.
    /// </summary>
    bool IsGenericMethod { get; }

    /// <summary>
    /// Method that contains generic parameters and that is generic method definition
    /// </summary>
    bool IsGenericMethodDefinition { get; }

    /// <summary>
    /// Returns the formal type parameters of this TypeProxy
    /// </summary>
    IMetadataTypeLite[] GenericArguments { get; }

    /// <summary>
    /// GetGenericDefinition and MakeGenericMethod convert between the open and closed forms.
    /// </summary>
    IMetadataMethodLite GetGenericDefinition();
    IMetadataMethodLite MakeGenericMethod(params IMetadataTypeLite[] genericArguments);
  }

  public interface IMetadataParameterLite
  {
    string Name { get; }

    int Index { get; }

    IMetadataTypeLite Type { get; }
  }

  public interface IMetadataPropertyInitializationLite
  {
    IMetadataPropertyLite Property { get; }
    IMetadataAttributeValueLite Value { get; }
  }

  public interface IMetadataPropertyLite : IMetadataTypeMemberLite
  {
    IMetadataTypeLite Type { get; }
    [CanBeNull]
    IMetadataMethodLite Getter { get; }
    [CanBeNull]
    IMetadataMethodLite Setter { get; }
    /// <summary>
    /// A method rather than a property, unlike the other flags.
    /// </summary>
    bool IsIndexer();
  }

  /// <summary>
  /// Redeclares DeclaringType as nullable, hiding the non-null member from IMetadataTypeMemberLite,
  /// because a top-level type has no declaring type.
  /// </summary>
  public interface IMetadataTypeLite : IMetadataTypeMemberLite, IMetadataVisibilityFlagsOwner, IEquatable<IMetadataTypeLite>
  {
    /// <summary>
    /// Null when the type has no base type.
    /// </summary>
    [CanBeNull]
    IMetadataTypeLite BaseType { get; }
    IReadOnlyCollection<IMetadataTypeLite> ImplementedInterfaces { get; }
    IEnumerable<IMetadataFieldLite> GetFields();
    IEnumerable<IMetadataPropertyLite> GetProperties();
    IEnumerable<IMetadataMethodLite> GetMethods();

    /// <summary>
    /// Returns the formal type parameters of this TypeProxy
    /// </summary>
    IMetadataTypeLite[] GenericArguments { get; }

    /// <summary>
    /// Returns the actual type parameterization of this Type, in terms
    /// of its enclosing Type and its own type parameters which might have
    /// been substituted.
    /// Basically, Arguments is equal to
    /// <see cref="GenericArguments"/> != 0 ?
    /// GenericArguments.substitute(<see cref="GenericParameters"/>) : Algorithms.EmptyList
    /// </summary>
    int GenericParameterCount { get; }
    /// <summary>
    /// Formal parameters, unlike GenericArguments.
    /// </summary>
    IMetadataTypeLite[] GenericParameters { get; }

    /// <summary>
    /// Where this type is defined.
    /// </summary>
    [CanBeNull]
    IMetadataTypeLite DeclaringType { get; }

    /// <summary>
    /// The metadata token for this item. 
    /// An integer which may be used to identify a
    /// metadata item when used in combination with the
    /// MetadataImport object. This property will return
    /// zero if no token is available.
    /// </summary>
    int MetadataToken { get; }
    /// <summary>
    /// The full name of this type, e.g. "System.Object"
    /// </summary>
    string FullName { get; }

    /// <summary>
    /// The short name of this type, not including enclosing class name
    /// or namespace, e.g. "Object"
    /// </summary>
    string ShortName { get; }

    /// <summary>
    /// The assembly-qualified name of this type,
    /// e.g. "System.Object[mscorlib, Version=..., PublicKey=...]
    /// </summary>
    string AssemblyQualifiedName { get; }

    /// <summary>
    /// Is this an enum type?
    /// </summary>
    bool IsEnum { get; }

    /// <summary>
    /// Is this a class type?
    /// </summary>
    bool IsClass { get; }

    /// <summary>
    /// Is this an class or valuetype type?
    /// </summary>
    bool IsClassLike { get; }

    /// <summary>
    /// Is this an array type? Note, this will return true for
    /// any array type, regardless of rank.
    /// </summary>
    bool IsArray { get; }

    /// <summary>
    /// The rank of this array type. Returns 0 if this is not an
    /// array type.
    /// </summary>
    int ArrayRank { get; }

    [CanBeNull]
    IMetadataAssemblyLite Assembly { get; }

    /// <summary>
    /// Is this a pointer type?
    /// </summary>
    bool IsPointer { get; }

    /// <summary>
    /// Is this a byref type?
    /// </summary>
    bool IsByRef { get; }

    /// <summary>
    /// If this is an array, byref, pointer, or (in future) nullable type, 
    /// return the type of the element
    /// </summary>
    IMetadataTypeLite ElementType { get; }

    /// <summary>
    /// If this is an enum type, return the underlying type used to represent the enumeration.
    /// </summary>
    IMetadataTypeLite EnumUnderlyingType { get; }

    /// <summary>
    /// Each enum constant as a name paired with its boxed value.
    /// </summary>
    IReadOnlyList<(string name, ValueType value)> GetEnumElements();

    /// <summary>
    /// Takes a plain array, while MakeGenericMethod takes params.
    /// </summary>
    IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] genericArguments);

    bool IsGenericType { get; }
    bool IsConstructedGenericType { get; }
    bool IsGenericTypeDefinition { get; }
    /// <summary>
    /// Whether the type comes from the core library.
    /// </summary>
    bool IsCorLibType { get; }

    IMetadataTypeLite GetGenericTypeDefinition();

    /// <summary>
    /// Returns the metadata ElementType enum. The ElementType property above is a type instead.
    /// </summary>
    ElementType GetMetadataElementType();
  }

  /// <summary>
  /// Members always have a declaring type. Types override this as nullable.
  /// </summary>
  public interface IMetadataTypeMemberLite : IMetadataEntityLite
  {
    string Name { get; }

    /// <summary>
    /// IsSpecialName and IsRTSpecialName mirror the metadata flags of the same names.
    /// </summary>
    bool IsSpecialName { get; }

    bool IsRTSpecialName { get; }

    /// <summary>
    /// Where this member is defined, members are always defined in types.
    /// </summary>
    [NotNull]
    IMetadataTypeLite DeclaringType { get; }
  }

  /// <summary>
  /// CLI accessibility flags: FamilyAndAssembly is C# private protected, and FamilyOrAssembly is
  /// protected internal.
  /// </summary>
  public interface IMetadataVisibilityFlagsOwner
  {
    bool IsPrivate { get; }
    bool IsPublic { get; }
    bool IsFamily { get; }
    bool IsFamilyAndAssembly { get; }
    bool IsFamilyOrAssembly { get; }
    bool IsAssembly { get; }
  }
}
