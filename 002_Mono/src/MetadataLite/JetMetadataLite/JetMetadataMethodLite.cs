/*
 * Represents a method as seen through a given owner class type, with the method's own generic
 * arguments optionally filled in. The method, owner and method arguments are held together in one
 * instantiation value, and equality and hashing rest on it. The public constructor always builds a
 * form with no method arguments. MakeGenericMethod creates a new instance that carries arguments,
 * and GetGenericDefinition goes back to the bare form. Return and parameter types substitute only
 * the owner's generic arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Utils;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
  public class JetMetadataMethodLite : IMetadataMethodLite, IEquatable<IMetadataMethodLite>
  {
    /// <summary>
    /// An empty argument array here marks either a non-generic method or a generic method
    /// definition.
    /// </summary>
    private readonly MethodInstantiation myInstantiation;

    public IMetadataMethod Method => myInstantiation.MethodSpecification.Method;
    public IMetadataClassType OwnerClassType => myInstantiation.MethodSpecification.OwnerType;

    public JetMetadataMethodLite(IMetadataMethod method, IMetadataClassType ownerClassType)
        : this(method, ownerClassType, null)
    {
    }

    private JetMetadataMethodLite(IMetadataMethod method, IMetadataClassType ownerClassType, [CanBeNull] IMetadataType[] substitution)
    {
      // When the owner is a COM object, the specification is built without the owner type passed
      // in, so OwnerClassType is read from the specification.
      MethodSpecification methodSpecification =
          ownerClassType.IsComObject()
              ? new MethodSpecification(method, null)
              : new MethodSpecification(method, ownerClassType, null);
      // A null substitution becomes an empty array, which IsGenericMethodDefinition reads as
      // having no arguments.
      myInstantiation = new MethodInstantiation(methodSpecification, substitution ?? EmptyArray<IMetadataType>.Instance);
    }

    public IMetadataTypeLite OwnerType => OwnerClassType.ToLite();

    public string Name => Method.Name;
    public bool IsSpecialName => Method.IsSpecialName;
    public bool IsRTSpecialName => Method.IsRuntimeSpecialName;

    public IMetadataTypeLite DeclaringType => OwnerClassType.ToLite();

    /// <summary>
    /// The owner's generic arguments are put in the return type; the method's own are not.
    /// </summary>
    public IMetadataTypeLite ReturnType => MetadataTypeUtil.SubstituteGenericArguments(Method.ReturnValue.Type, OwnerClassType).ToLite();

    /// <summary>
    /// Each parameter receives its zero-based position and the owner type used for substitution.
    /// </summary>
    public IMetadataParameterLite[] Parameters => Method.Parameters.Select((parameter, i) => parameter.ToLite(i, OwnerClassType)).ToArray();


    public bool IsFamilyOrAssembly => Method.IsFamilyOrAssembly;
    public bool IsStatic => Method.IsStatic;

    public bool IsVirtual => Method.IsVirtual;
    public bool IsNewSlot => Method.IsNewSlot;
    public bool IsAbstract => Method.IsAbstract;

    public bool IsGenericMethod => Method.IsGeneric();

    /// <summary>
    /// A generic method with no supplied arguments counts as a definition; a non-generic method
    /// never does.
    /// </summary>
    public bool IsGenericMethodDefinition => IsGenericMethod && myInstantiation.GenericArguments.Length == 0;

    /// <summary>
    /// Throws unless the method is generic and has arguments, so check IsGenericMethod and
    /// IsGenericMethodDefinition before reading it.
    /// </summary>
    public IMetadataTypeLite[] GenericArguments
    {
      get
      {
        if (!IsGenericMethod)
        {
          throw new InvalidOperationException("The method is not generic");
        }

        if (IsGenericMethodDefinition)
        {
          throw new InvalidOperationException("The method doesn't have substitution");
        }

        return myInstantiation.GenericArguments.Select(type => type.ToLite()).ToArray();
      }
    }

    public IMetadataMethodLite GetGenericDefinition()
    {
      if (IsGenericMethodDefinition)
      {
        return this;
      }

      // Rebuilds from the method and owner with no substitution, which drops the method arguments
      // and keeps the owner.
      return new JetMetadataMethodLite(Method, OwnerClassType);
    }

    public IMetadataMethodLite MakeGenericMethod(params IMetadataTypeLite[] genericArguments)
    {
      // Each argument must be a JetMetadataTypeLite; an argument from any other implementation
      // makes the cast throw.
      return new JetMetadataMethodLite(Method, OwnerClassType, genericArguments.Select((lite) => ((JetMetadataTypeLite)lite).MetadataType).ToArray());
    }

    public bool Equals(IMetadataMethodLite other)
    {
      // Goes through the object overload so that the null, exact-type and instantiation checks all
      // apply.
      return Equals((object)other);
    }

    public bool IsConstructor => Method.IsConstructor();
    public bool IsAssembly => Method.IsAssembly;
    public bool IsPrivate => Method.IsPrivate;
    public bool IsPublic => Method.IsPublic;
    public bool IsFamily => Method.IsFamily;
    public bool IsFamilyAndAssembly => Method.IsFamilyAndAssembly;

    public bool HasCustomAttribute(string attributeName) => Method.HasCustomAttribute(attributeName);

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => Method.CustomAttributes.Select(attribute => attribute.ToLite()).ToList();

    public override string ToString()
    {
      return Method.ToString();
    }

    protected bool Equals(JetMetadataMethodLite other)
    {
      return Equals(myInstantiation, other.myInstantiation);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The runtime types must match exactly, so an instance of a derived class never equals a
      // base instance.
      if (obj.GetType() != this.GetType()) return false;
      return Equals((JetMetadataMethodLite)obj);
    }

    public override int GetHashCode()
    {
      return myInstantiation?.GetHashCode() ?? 0;
    }

  }
}
