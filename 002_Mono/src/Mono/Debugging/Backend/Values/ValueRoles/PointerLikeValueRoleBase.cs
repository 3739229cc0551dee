/*
 * Base class for debugger roles over pointer-like values. It holds the value reference, the
 * reified type and the role factory. Subclasses supply the address, the pointee type, writability
 * and the underlying value. The class exposes exactly one child: a reference to the pointed-to
 * value, built from the factory, this value's reference, the pointee type and the managed-pointer
 * flag.
 */
using System;
using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using MetadataLite.API;
using TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles;

public abstract class PointerLikeValueRoleBase<TValue> : IPointerLikeValueRole<TValue>, IChildReferencesEnumerator<TValue> where TValue : class
{
  protected PointerLikeValueRoleBase(
    IValueRoleFactory<TValue> roleFactory,
    IValueReference<TValue> valueReference,
    IReifiedType reifiedType,
    IValueFetchOptions creationOptions)
  {
    myRoleFactory = roleFactory;
    ReifiedType = reifiedType;
    ValueReference = valueReference;
    CreationOptions = creationOptions;
  }

   public IValueReference<TValue> ValueReference { get; }

   [Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.", false)]
   public IValueFetchOptions CreationOptions { get; }

  public IReifiedType ReifiedType { get; }

   /// <summary>
   /// Builds a new reference object on every access. Each read of this property, and each
   /// enumeration of the children, therefore yields a distinct instance.
   /// </summary>
   public PointerLikeUnderlyingValueReference<TValue> UnderlyingValueReference =>
    new PointerLikeUnderlyingValueReference<TValue>(myRoleFactory, ValueReference, UnderlyingType, IsManagedPointer);

   public IEnumerable<IValueReference<TValue>> GetChildReferences()
  {
    // The single child of a pointer is its target.
    yield return (IValueReference<TValue>) UnderlyingValueReference;
  }

  public abstract bool IsManagedPointer { get; }

  public abstract TValue UnderlyingValue { get; set; }

  public abstract bool CanWrite { get; }

  public abstract ulong Address { get; }

  public abstract IMetadataTypeLite UnderlyingType { get; }

  private readonly IValueRoleFactory<TValue> myRoleFactory;
}
