/*
 * Covers values that can be marshalled into a TValue for a stack frame under fetch options. A
 * callable can also be invoked to produce a value. A generic callable definition can be made into
 * a generic callable by supplying metadata type arguments.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using MetadataLite.API;
using MetadataLite.Services;

namespace TypeSystem.Marshallable
{
  public interface IMarshallableValue<TValue>
  {
    TValue Marshal(IStackFrame frame, IValueFetchOptions options);
  }

  public interface ICallable<TValue> : IMarshallableValue<TValue>
  {
    TValue Call(IStackFrame frame, IValueFetchOptions options);

    /// <summary>
    /// Makes generic value from generic definition.
    /// </summary>
    ICallable<TValue> MakeGeneric( params IMetadataTypeLite[] genericArguments);
  }
}
