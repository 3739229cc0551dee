/*
 * Base for the session's type universe, which maps parsed type names to metadata types and reified
 * types per app domain and runs class initializers on demand. Subclasses supply the lookups and
 * the record of which types count as initialized, and dependencies arrive as injected properties.
 */
using System.Collections.Concurrent;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using MetadataLite.API;
using MetadataLite.Services;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using TypeSystem.KnownTypes;

namespace TypeSystem
{
  public abstract class TypeUniverseBase<TValue> : ITypeUniverse where TValue: class
  {
    public abstract IMetadataTypeLite GetTypeByAssemblyQualifiedName(ulong appDomainId, IMetadataType parsedTypeName);
    public abstract IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataType parsedTypeName);
    public abstract IReifiedType GetReifiedType(ulong appDomain, IMetadataTypeLite metadataType);

    protected abstract bool IsTypeInitialized(IReifiedType reifiedType);

    protected abstract void MarkTypeInitialized(IReifiedType reifiedType);

    [Injected]
    public ILogger Logger { get; protected internal set; }

    [Injected]
    public IValueServicesFacade<TValue> ValueServices { get; protected internal set; }

    [Injected]
    public IDebuggingHelper<TValue> DebuggingHelper { get; protected internal set; }

    [Injected]
    public IKnownTypes<TValue> KnownTypes { get; protected internal set; }

    [Injected]
    public IMetadataLiteInvocator<TValue> Invocator { get; protected internal set; }

    public void RunClassInitializer(IReifiedType reifiedType, IStackFrame frame, IValueFetchOptions options)
    {
      // Types already marked initialized return at once, with no evaluation in the debuggee.
      if (IsTypeInitialized(reifiedType)) return;

      try
      {
        ((IValueReference<TValue>) reifiedType.GetTypeObject(frame)).GetValue(options);
      }
      catch (EvaluatorException e)
      {
        // An evaluator failure is logged at trace level and swallowed, so a failing static
        // constructor does not stop the field read that triggered it; other exception types still
        // propagate after the finally block runs.
        Logger.Trace($"Constructor of class {reifiedType.MetadataType} has failed: {e.Message}");
      }
      finally
      {
        // With static members being resolved via the debug info, the class constructor, even if it has
        // failed with exception, may fill the private static variables with the needed values.
        MarkTypeInitialized(reifiedType);
      }
    }
  }
}
