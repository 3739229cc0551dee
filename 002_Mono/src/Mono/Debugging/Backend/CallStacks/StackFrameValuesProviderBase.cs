/*
 * Defines the contract a frame values provider offers, and a base that splits every query into a
 * reference-producing step and a conversion step. Subclasses decide which frames they handle and
 * how to find this, locals and arguments as value references. The base turns those references into
 * IValue objects using the injected role factory, renderers and metadata provider. Exceptions and
 * expression results go through the same services, so the injected properties must be set before
 * any query runs.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using MetadataLite.Services;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Backend.CallStacks
{
  public interface IStackFrameValuesProvider<in TFrame>
  {
    [CanBeNull]
    EvaluationContext CreateEvaluationContext(IStackFrame<TFrame> frame, IEvaluationOptions options);

    [CanBeNull]
    IValue GetActiveException(IStackFrame<TFrame> frame, IValueFetchOptions options);

    [CanBeNull]
    IValue GetThis(IStackFrame<TFrame> frame, IPresentationOptions options);

    IEnumerable<IValue> GetLocalVariables2(IStackFrame<TFrame> frame, IPresentationOptions options);

    IEnumerable<IValue> GetArguments2(IStackFrame<TFrame> frame, IValueFetchOptions options);
    
    [CanBeNull]
    IValue EvaluateExpression(IStackFrame<TFrame> frame, string expression, IEvaluationOptions options);

    IEnumerable<IValueEntity> GetExtraFrameValues(IStackFrame<TFrame> stackFrameBase);
    /// <summary>
    /// The subclasses shown answer by frame kind: async frames, plain StackFrame instances, or
    /// frames whose adapter is not managed.
    /// </summary>
    bool IsApplicable(IStackFrame<TFrame> frame);
  }

  /// <summary>
  /// Extensible base for all managed values.
  /// </summary>
  /// <typeparam name="TFrame"></typeparam>
  /// <typeparam name="TContext"></typeparam>
  /// <typeparam name="TValue"></typeparam>
  public abstract class StackFrameValuesProviderBase<TFrame, TContext, TValue> : IStackFrameValuesProvider<TFrame>
    where TContext : EvaluationContext
    where TValue : class
  {
    public StackFrameValuesProviderBase([NotNull] ILogger logger)
    {
      Logger = logger;
    }

    public ILogger Logger { get; }

    [Injected]
    public IValueRoleFactory<TValue> RoleFactory { get; protected internal set; }

    [Injected]
    public IValueRenderers<TValue> ValueRenderers { get; protected internal set; }

    [Injected]
    public IValueMetadataProvider<TValue> ValueMetadataProvider { get; protected internal set; }

    [Injected]
    public IFramePhysicalAdapterFactory<TFrame> FramePhysicalAdapterFactory { get; protected internal set; }

    [Injected]
    public IExpressionEvaluators<TValue> ExpressionEvaluators { get; protected internal set; }

    [Injected]
    public IEnumerable<IAdditionalValuesProvider> AdditionalValuesProviders { get; protected internal set; }

    /// <summary>
    /// Subclasses build the typed context; the public method below only widens it to
    /// EvaluationContext.
    /// </summary>
    protected abstract TContext CreateEvaluationContextGeneric(IStackFrame<TFrame> frame, IEvaluationOptions options);

    public EvaluationContext CreateEvaluationContext(IStackFrame<TFrame> frame, IEvaluationOptions options) 
      => CreateEvaluationContextGeneric(frame, options);

    public IValue GetActiveException(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      Contract.Requires(frame != null);

      // The active exception belongs to the thread, so every frame of the same call stack reports
      // the same exception.
      var valueReference = GetActiveExceptionReference(frame, options);
      return valueReference?.ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    [CanBeNull]
    protected IValueReference<TValue> GetActiveExceptionReference(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      // The cast assumes the thread stores its exception as a reference of this provider's TValue.
      return (IValueReference<TValue>)frame.CallStack.Thread.ActiveException;
    }

    public abstract bool IsApplicable(IStackFrame<TFrame> frame);

    public IValue GetThis(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      Contract.Requires(frame != null);

      // A null reference, as native frames return, yields null rather than a value.
      var thisValueReference = GetThisReference(frame, options);
      return thisValueReference?.ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    [CanBeNull]
    protected abstract IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options);

    /// <summary>
    /// Virtual, unlike GetArguments2, so a subclass can change how locals are converted; the
    /// references come from the subclass's GetLocalVariablesReferences.
    /// </summary>
    public virtual IEnumerable<IValue> GetLocalVariables2(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      var refs = GetLocalVariablesReferences(frame, options);
      return refs.ToValues(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    public abstract IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options);

    public IEnumerable<IValue> GetArguments2(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      Contract.Requires(frame != null);

      var refs = GetArgumentReferences(frame, options);
      return refs.ToValues(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    public abstract IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options);

    public IValue EvaluateExpression(IStackFrame<TFrame> frame, string expression, IEvaluationOptions options)
    {
      // Evaluation is delegated to the injected evaluators for this frame and options, and their
      // result goes to ToValue directly.
      var evaluationResult = ExpressionEvaluators.Evaluate(frame, expression, options);
      return evaluationResult.ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    /// <summary>
    /// Concatenates the results of all additional providers in enumeration order. Because this is
    /// an iterator, providers run only as the caller advances through it.
    /// </summary>
    public IEnumerable<IValueEntity> GetExtraFrameValues(IStackFrame<TFrame> stackFrameBase)
    {
      foreach (var additionalValuesProvider in AdditionalValuesProviders)
      {
        var result = additionalValuesProvider.GetAdditionalLocals(stackFrameBase);
        foreach (var value in result)
        {
          yield return value;
        }
      }
    }
  }
}
