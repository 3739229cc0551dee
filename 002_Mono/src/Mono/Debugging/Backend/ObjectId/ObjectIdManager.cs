/*
 * Keeps the debugger session's marked objects: each user label maps to the object's current
 * address, and each address maps to a handle created by Support. Support decides whether a value
 * can be marked and computes its address; marking, removal and lookup by value all go through it.
 * Because objects can move, RefreshHandles rereads every handle's address, rebuilds both maps and
 * drops handles whose address can no longer be read. Name aliases from the fetch options resolve
 * to existing labels, and registered listeners are told of each removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains;
using JetBrains.Collections;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.dataStructures;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.ObjectId;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using MetadataLite.API;

namespace Mono.Debugging.Backend.ObjectId
{
  [DebuggerSessionComponent]
  public class ObjectIdManager<TValue> : IObjectIdManager<TValue> where TValue : class
  {
    [Injected]
    internal IUserObjects<TValue> UserObjects { get; set; }

    [Injected]
    internal IDebuggerSessionInternal DebuggerSession { get; set; }

    public ILogger Logger { get; }

    [Injected]
    public IObjectIdSupport<TValue> Support { get; protected internal set; }

    /// <summary>
    /// Called in registration order on every removal, including the ones done inside
    /// RefreshHandles.
    /// </summary>
    private readonly List<IObjectIdListener> myObjectIdListeners = new List<IObjectIdListener>();

    // Single and only active set of references
    private BidirectionalMapOnDictionary<string, ulong> myLabelToAddress = new BidirectionalMapOnDictionary<string, ulong>();
    /// <summary>
    /// Kept in step with myLabelToAddress: each address here has one label there. RemoveObjectId,
    /// GetObject and the alias lookup rely on this when moving from one map to the other.
    /// </summary>
    private Dictionary<ulong, IUserVariableReference<TValue>> myAddressToReference = new Dictionary<ulong, IUserVariableReference<TValue>>();

    // These tables are used during RefreshHandles, to avoid messing with active references
    // Both tables will become new, updated tables, with the appropriate references updated. THey
    // will replace the active table at the end of RefreshHandles
    private BidirectionalMapOnDictionary<string, ulong> myLabelToAddressTemp = new BidirectionalMapOnDictionary<string, ulong>();
    private Dictionary<ulong, IUserVariableReference<TValue>> myAddressToReferenceTemp = new Dictionary<ulong, IUserVariableReference<TValue>>();

    public ObjectIdManager(ILogger logger)
    {
      Logger = logger;
    }

    /// <summary>
    /// Throws InvalidOperationException when Support cannot mark the value, because
    /// GetReferenceValueAndAddress checks that first. A supported value that is not marked returns
    /// null.
    /// </summary>
    public string GetObjectId(TValue value)
    {
      var address = GetReferenceValueAndAddress(value).address;
      if (myAddressToReference.TryGetValue(address, out var reference))
      {
        Logger.Trace($"GetObjectId: {reference.Label}, Address: {address}");
        return reference.Label;
      }

      // Don't trace this - it's too common not to have the value marked
      return null;
    }

    public string MakeObjectId(TValue value, string label, bool isStrongReference)
    {
      var (referenceValue, address) = GetReferenceValueAndAddress(value);
      return MakeObjectId(referenceValue, address, label, isStrongReference);
    }

    /// <summary>
    /// The address and label checks come before the handle is created, so a duplicate mark or label
    /// never allocates a handle that would then be leaked.
    /// </summary>
    private string MakeObjectId(TValue referenceValue, ulong address, string label, bool isStrongReference)
    {
      if (myAddressToReference.ContainsKey(address))
        throw new InvalidOperationException("The value is already marked");
      if (myLabelToAddress.TryGetRightByLeft(label, out _))
        throw new InvalidOperationException("The label is already in use");

      var reference = Support.CreateReference(referenceValue, label, isStrongReference);
      Logger.Trace($"MakeObjectId: {reference.Label}, Address: {address}");

      myAddressToReference[address] = reference;
      myLabelToAddress.Add(label, address);

      return reference.Label;
    }

    public ICollection<string> AllMarkers => myLabelToAddress.LeftKeys;

    public bool IsValueSupported(IValue value, IValueFetchOptions options)
    {
      // By-ref values are rejected before any fetch. The two expected fetch failures mean the
      // value is not supported, and any other exception propagates.
      if (value.DeclaredType?.IsByRef == true)
      {
        return false;
      }
      if (!(value is IValue<TValue> valueT))
      {
        return false;
      }
      try
      {
        return Support.IsValueSupported(valueT.ValueReference.GetValue(options));
      }
      catch (ValueException)
      {
        // Not a valid value reference
        return false;
      }
      catch (EvaluatorException)
      {
        return false;
      }
    }

    public bool IsValueReferenceSupported(IValueReference valueReference)
    {
      if (valueReference.DeclaredType?.IsByRef == true)
      {
        return false;
      }
      if (!(valueReference is IValueReference<TValue> valueRefT))
      {
        return false;
      }
      try
      {
        // There is no options parameter here, so the value is fetched with the session's
        // evaluation options.
        return Support.IsValueSupported(valueRefT.GetValue(DebuggerSession.EvaluationOptions));
      }
      catch (ValueException)
      {
        // Not a valid value reference
        return false;
      }
      catch (EvaluatorException)
      {
        return false;
      }
    }

    /// <summary>
    /// Unwraps the backend reference and fetches it with the session's evaluation options. Throws
    /// if the value is not IValue&lt;TValue&gt;, cannot be marked, or is already marked, or if the
    /// label is taken.
    /// </summary>
    public string MakeObjectId(IValue value, string label, bool isStrongReference)
    {
      var valueReference = GetValueReference(value);
      return MakeObjectId(label, isStrongReference, valueReference);
    }

    private string MakeObjectId(string label, bool isStrongReference, IValueReference<TValue> valueReference)
    {
      var options = DebuggerSession.EvaluationOptions;
      var (referenceValue, address) = GetReferenceValueAndAddress(valueReference, options);
      return MakeObjectId(referenceValue, address, label, isStrongReference);
    }

    /// <summary>
    /// Matches on the value's current address, so an object that moved is found only after
    /// RefreshHandles has updated the maps.
    /// </summary>
    public void RemoveObjectId(IValue value)
    {
      var valueReference = GetValueReference(value);
      var address = GetReferenceValueAndAddress(valueReference, DebuggerSession.EvaluationOptions).address;
      if (!myLabelToAddress.TryGetLeftByRight(address, out var label))
        throw new InvalidOperationException($"Value with address {address} is not found");
      DisposeAndRemoveReference(address, label);
    }

    public void RemoveObjectId(string label)
    {
      if (!myLabelToAddress.TryGetRightByLeft(label, out var address))
        throw new InvalidOperationException($"The label {label} doesn't exist");
      DisposeAndRemoveReference(address, label);
    }

    private void DisposeAndRemoveReference(ulong address, string label)
    {
      // Both maps lose the entry before the handle is disposed, so a failing dispose cannot leave
      // a dead entry in them.
      if (!myAddressToReference.Remove(address, out var reference))
        throw new InvalidOperationException($"The value with address {address} is not found");
      myLabelToAddress.RemoveMapping(label, address);

      DisposeAndNotify(reference, address, label);
    }

    private void DisposeAndNotify(IUserVariableReference<TValue> reference, ulong address, string label)
    {
      try
      {
        // A failed dispose is only logged; listeners are still notified and the removal still
        // stands.
        reference.DisposeHandle();
      }
      catch (Exception e)
      {
        Logger.Warn(e, $"Exception while disposing user variable {label}");
      }

      NotifyObjectIdRemoved(label);
    }

    private void NotifyObjectIdRemoved(string label)
    {
      foreach (var listener in myObjectIdListeners)
      {
        listener.OnObjectIdRemoved(label);
      }
    }

    public string GetObjectId(IValue value, IValueFetchOptions options)
    {
      if (value == null)
      {
        return null;
      }

      // Checked first so that an unsupported value returns null here instead of throwing from
      // GetReferenceValueAndAddress.
      if (!IsValueSupported(value, options))
      {
        return null;
      }

      var valueReference = GetValueReference(value);
      return GetObjectId(valueReference, options);
    }

    private string GetObjectId(IValueReference<TValue> reference, IValueFetchOptions options)
    {
      // Extract address
      var (_, address) = GetReferenceValueAndAddress(reference, options);
      if (myAddressToReference.TryGetValue(address, out var valueReference))
      {
        return valueReference.Label;
      }

      return null;
    }

    /// <summary>
    /// Builds the new maps in the temp fields while enumerating the active ones, then swaps the two
    /// pairs. The active maps are never changed during the loop, and after the swap the old ones
    /// serve as next call's scratch tables, cleared at its start. Example: label $1 at address 100
    /// whose object moved to 200 becomes $1 to 200 and 200 to the same handle object.
    /// </summary>
    public void RefreshHandles()
    {
      // Refresh active handles, by tidying up stale handles, and updating new addresses.
      Logger.Trace("Refreshing handles...");

      myLabelToAddressTemp.Clear();
      myAddressToReferenceTemp.Clear();

      foreach (var (label, _) in myLabelToAddress)
      {
        Logger.Trace($"Processing object id (label {label}, address {myLabelToAddress.GetRightByLeft(label)})");

        var reference = myAddressToReference[myLabelToAddress.GetRightByLeft(label)];
        // Zero marks failure: a fetch that throws and an object whose address is zero both lead to
        // disposal.
        ulong newAddress = 0;

        try
        {
          var newValue = reference.GetValue(DebuggerSession.EvaluationOptions);
          newAddress = Support.GetAddress(newValue);
        }
        catch (Exception e)
        {
          Logger.Trace($"Can't get {label} new address {e.Message}. Removing {myLabelToAddress.GetRightByLeft(label)} record.");
        }
        Logger.Trace($"New address: {newAddress}");
        if (newAddress == 0)
        {
          Logger.Trace($"The user value {label} new address is NULL. Removing it.");
          // The stale entry is not removed from the active maps here. It is simply not copied into
          // the new tables, which replace the active ones at the swap.
          DisposeAndNotify(reference, myLabelToAddress.GetRightByLeft(label), label);
          continue;
        }

        try
        {
          // If either Add throws, the error is logged and the loop goes on with the next label.
          myLabelToAddressTemp.Add(label, newAddress);
          myAddressToReferenceTemp.Add(newAddress, reference);
        }
        catch(Exception e)
        {
          Logger.Error(e, "Exception during refreshing handles. Usually this happens if you call MakeObjectId without calling RefreshHandles first");
        }
      }

      (myLabelToAddress, myLabelToAddressTemp) = (myLabelToAddressTemp, myLabelToAddress);
      (myAddressToReference, myAddressToReferenceTemp) = (myAddressToReferenceTemp, myAddressToReference);
    }

    private IValueReference<TValue> GetValueReference(IValue value)
    {
      if (!(value is Mono.Debugging.Backend.Values.IValue<TValue> valueReference))
      {
        throw new InvalidOperationException($"Value of type {value.GetType()}");
      }

      return valueReference.ValueReference;
    }

    private (TValue value, ulong address) GetReferenceValueAndAddress(IValueReference<TValue> valueReference,
      IValueFetchOptions options)
    {
      // The using declaration ends the measured scope when the method returns, so the measurement
      // covers both the fetch and the address computation.
      using var _ = PerfStatCookie.MeasureScope("GetReferenceValueAndAddress");
      var value = valueReference.GetValue(options);
      return GetReferenceValueAndAddress(value);
    }

    private (TValue value, ulong address) GetReferenceValueAndAddress(TValue value)
    {
      // Marking, removal and lookup by value all reach this check. Callers that must not throw,
      // such as GetAddress and GetObjectId with options, test support first.
      if (!Support.IsValueSupported(value))
      {
        throw new InvalidOperationException("The value cannot be marked");
      }
      var address = Support.GetAddress(value);
      return (value, address);
    }

    public IEnumerable<IValueReference<TValue>> GetAllObjects(IValueFetchOptions options)
    {
      // The handles are copied into a list, so later map changes do not alter the handle part of
      // the result. Alias wrappers follow, so an aliased object appears once under its label and
      // once under each alias.
      var handles = myAddressToReference.Values.ToList();
      var aliases = new List<IValueReference<TValue>>();
      foreach (var alias in options.NameAliases)
      {
        var aliasObject = GetObjectByAliasName(alias.Key, options);
        if (aliasObject != null)
          aliases.Add(aliasObject);
      }

      return handles.Concat(aliases);
    }

    public IValueReference<TValue> GetObject(string name, IValueFetchOptions options)
    {
      // Real labels take precedence over an alias of the same name. GetValueSafe yields null if no
      // handle exists for the address.
      if (myLabelToAddress.TryGetRightByLeft(name, out var address))
        return myAddressToReference.GetValueSafe(address);
      return GetObjectByAliasName(name, options);
    }

    /// <summary>
    /// Returns null for by-ref values, values of another backend type and fetch failures. Returns 0
    /// for values Support cannot mark, so callers can tell the two cases apart.
    /// </summary>
    public long? GetAddress(IValue value, IValueFetchOptions options)
    {
      if (value.DeclaredType?.IsByRef == true)
      {
        return default;
      }

      if (!(value is Mono.Debugging.Backend.Values.IValue<TValue> valueReference))
      {
        return default;
      }
      try
      {
        if (Support.IsValueSupported(valueReference.ValueReference.GetValue(options)))
        {
          var (_, address) = GetReferenceValueAndAddress(valueReference.ValueReference, options);
          return (long) address;
        }

        return 0;
      }
      catch (ValueException)
      {
        // Not a valid value reference
        return default;
      }
      catch (EvaluatorException)
      {
        return default;
      }
    }

    /// <summary>
    /// Presents a marked handle under an alias name. Label and DefaultName report the alias, and
    /// every other member, including DisposeHandle, goes to the wrapped handle that the maps share.
    /// </summary>
    private class AliasValueReferenceWrapper : IUserVariableReference<TValue>
    {
      private readonly IUserVariableReference<TValue> myWrappedValue;
      public AliasValueReferenceWrapper(IUserVariableReference<TValue> wrappedValue, string label)
      {
        myWrappedValue = wrappedValue;
        Label = label;
      }

      public IDebuggerHierarchyObject Parent => myWrappedValue.Parent;
      public IMetadataTypeLite DeclaredType => myWrappedValue.DeclaredType;
      public string DefaultName => Label;

      public IValueRole GetPrimaryRole(IValueFetchOptions options) => myWrappedValue.GetPrimaryRole(options);

      public TValue GetValue(IValueFetchOptions options) => myWrappedValue.GetValue(options);

      public bool IsWriteable => myWrappedValue.IsWriteable;

      public void SetValue(TValue value, IValueFetchOptions options) => myWrappedValue.SetValue(value, options);

      public ValueOriginKind OriginKind => myWrappedValue.OriginKind;
      public ValueFlags DefaultFlags => myWrappedValue.DefaultFlags;
      public IStackFrame OriginatingFrame => myWrappedValue.OriginatingFrame;
      public IValueRoleFactory<TValue> RoleFactory => myWrappedValue.RoleFactory;
      public string Label { get; }
      public bool IsStrongHandle => myWrappedValue.IsStrongHandle;

      public void DisposeHandle() => myWrappedValue.DisposeHandle();
    }

    private IValueReference<TValue> GetObjectByAliasName(string name, IValueFetchOptions options)
    {
      // Example: if NameAliases maps x to $1 and $1 is marked, the result is the $1 handle wrapped
      // with label x. A missing step at any point gives null.
      if (options.NameAliases.TryGetValue(name, out var realName)
          && myLabelToAddress.TryGetRightByLeft(realName, out var address))
      {
        var handle = myAddressToReference.GetValueSafe(address);
        if (handle != null)
          return new AliasValueReferenceWrapper(handle, name);
      }
      return null;
    }

    /// <summary>
    /// Registering the same listener twice makes it called twice per removal. Each lifetime's
    /// termination removes one occurrence.
    /// </summary>
    public void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime)
    {
      myObjectIdListeners.Add(listener);
      lifetime.OnTermination(() => myObjectIdListeners.Remove(listener));
    }
  }
}
