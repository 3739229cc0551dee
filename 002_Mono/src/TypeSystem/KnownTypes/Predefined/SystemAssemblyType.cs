/*
 * Wraps System.Reflection.Assembly in one app domain and builds calls to its static load method,
 * either with raw assembly bytes alone or with symbol bytes as well.
 */
using JetBrains.Diagnostics;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using MetadataLite.API;
using MetadataLite.API.Selectors;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using TypeSystem.KnownTypes;

namespace TypeSystem.KnownTypes.Predefined
{
  public class SystemAssemblyType<TValue>: KnownTypeBase<TValue> where TValue: class
  {
    /// <summary>
    /// The host byte array is marshalled into the target through the value factory, and the
    /// returned callable still has to be invoked with a frame and options.
    /// </summary>
    public Marshallable.ICallable<TValue> AssemblyLoad(byte[] assemblyBytes)
    {
      return Get(MethodSelectors.AssemblyLoad__RawAssembly,
        Marshallable.ValueMarshallers.ByteArray<TValue>(DomainTypes.KnownTypes.ValueFactory, assemblyBytes)
        );
    }
    /// <summary>
    /// This overload takes an array that already lives in the target and passes it through
    /// GetSimpleArgs without marshalling.
    /// </summary>
    public Marshallable.ICallable<TValue> AssemblyLoad(TValue assemblyBytes)
    {
      return GetSimpleArgs(MethodSelectors.AssemblyLoad__RawAssembly,
        assemblyBytes
      );
    }

    public Marshallable.ICallable<TValue> AssemblyLoad(byte[] assemblyBytes, byte[] symbolBytes)
    {
      // Both host arrays are marshalled the same way, assembly bytes first, to match the
      // selector's parameter order.
      return Get(MethodSelectors.AssemblyLoad__RawAssembly_RawSymbols,
        Marshallable.ValueMarshallers.ByteArray<TValue>(DomainTypes.KnownTypes.ValueFactory, assemblyBytes),
        Marshallable.ValueMarshallers.ByteArray<TValue>(DomainTypes.KnownTypes.ValueFactory, symbolBytes)
        );
    }

    /// <summary>
    /// Both arguments are target values passed in the order assembly, then symbols.
    /// </summary>
    public Marshallable.ICallable<TValue> AssemblyLoad(TValue assemblyBytes, TValue symbolBytes)
    {
      return GetSimpleArgs(MethodSelectors.AssemblyLoad__RawAssembly_RawSymbols,
        assemblyBytes,
        symbolBytes
      );
    }

    public SystemAssemblyType(IDomainKnownTypes<TValue> domainKnownTypes) : base("System.Reflection.Assembly",
                                                                                 domainKnownTypes)
    {
    }
  }
}
