/*
 * Records the outcome of an immediate evaluation in the debugger session's result holder, so a
 * later consumer can read the value, its metadata type and its app domain, or else the exception
 * that was raised. Track resolves the value and its type through one of two value-reference kinds.
 * When type lookup fails it falls back to weaker type information. It then stores either a success
 * record or an exception record and clears the other.
 */
using System;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.TreeVisitor;
using MetadataLite.API;
using MetadataLite.JetMetadataLite;
using MetadataLite.Services;
using TypeSystem;

namespace Mono.Debugging.Backend.EvaluateResultValueTracker
{
  /// <summary>
  /// Subclasses pass the logger through the protected constructor. ValueMetadataProvider is set by
  /// property injection and is used only when the type is looked up through an NRefactory
  /// reference.
  /// </summary>
  public class BaseEvaluateResultTracker<TValue> : IEvaluateResultTracker where TValue : class
  {
    protected readonly ILogger myLogger;
    protected BaseEvaluateResultTracker(ILogger logger) => myLogger = logger;
    /// <summary>
    /// Assumes the lite type wraps a full metadata type, so any other implementation fails the
    /// cast. Inside Track that failure is caught and becomes an undecoded type.
    /// </summary>
    public virtual IMetadataType ToMetadataType(IMetadataTypeLite typeLite) => ((JetMetadataTypeLite) typeLite).MetadataType;
    
    [Injected]
    protected IValueMetadataProvider<TValue> ValueMetadataProvider { get; set; }

    /// <summary>
    /// The concrete holder that Track writes into. Track works only when the session's
    /// ImmediateEvaluateResultHolder is an instance of this nested type, and it keeps
    /// SuccessEvalResult and ExceptionEvalResult mutually exclusive.
    /// </summary>
    protected class EvaluateResultHolder : IEvaluateResultHolder<TValue>
    {
      #region IEvaluateResultHolder
      object IEvaluateResultHolder.SuccessEvalResult => SuccessEvalResult;
      public IEvaluateResultHolder<TValue>.SuccessEvalInfo? SuccessEvalResult { get; set; }
      public IEvaluateResultHolder.ExceptionEvalInfo? ExceptionEvalResult { get; set; }
      public int CreatedSyntheticVariablesCountWithinCall { get; set; }
      public ulong DomainId { get; set; }
      public IValue<TValue> Value { get; set; }
      #endregion
    }
    
    public void Track(IStackFrame stackFrame, IValue valueEntity,
                      int createdSyntheticsWithinCall, IValueFetchOptions valueFetchOptions)
    {
      // This check sits outside the try, so a holder of the wrong type reaches the caller as an
      // exception instead of being recorded as an evaluation failure.
      if (!(stackFrame.DebuggerSession.ImmediateEvaluateResultHolder is EvaluateResultHolder resultHolder))
        throw new InvalidOperationException("Unable to set tracking values to ImmediateEvaluateResultHolder");

      try
      {
        // Stored before anything can fail, so the holder points at the latest value even when an
        // exception record follows or the method returns early. A value that is not IValue<TValue>
        // fails this cast and is recorded through the last catch.
        resultHolder.Value = (IValue<TValue>) valueEntity;
        TValue tValue;
        IMetadataType resType = null;
        IMetadataTypeLite resTypeLite = null;

        // IL-expression references carry their return type, so no type lookup is needed on this
        // path.
        if (valueEntity is IValue<TValue> ilValue && ilValue.ValueReference is ILExpressionValueReference<TValue> ilRef)
        {
          tValue = ilRef.GetValue(valueFetchOptions);
          resType = ilRef.ReturnType;
          resTypeLite = resType.ToLite();
        }
        // If we are here, we don't have ILExpressionValueReference
        else if (valueEntity is IValue<TValue> nRefactoryValue && nRefactoryValue.ValueReference is NRefactoryValueReference<TValue> nRefactoryValueReference)
        {
          tValue = nRefactoryValueReference.GetValue(valueFetchOptions);
          myLogger.CatchWarn(() =>
          {
            resTypeLite = nRefactoryValueReference.GetValueType(valueFetchOptions, ValueMetadataProvider);
          });

          // When the provider gave no type, falls back to the Object known type of the frame's app
          // domain.
          if (resTypeLite == null)
          {
            myLogger.CatchWarn(() =>
            {
              var universe = (TypeUniverseBase<TValue>) stackFrame.DebuggerSession.TypeUniverse;
              resTypeLite = universe.KnownTypes.ForDomain(stackFrame.GetAppDomainId()).Object.ReifiedType.MetadataType;
            });
          }
          try
          {
            // If both lookups left resTypeLite null, this call fails too, so every unresolved case
            // ends as an undecoded type. The lite form is then rebuilt from it so the two stay
            // consistent.
            resType = ToMetadataType(resTypeLite);
          }
          catch
          {
            resType = MetadataTypeFactory.CreateUndecodedType();
            resTypeLite = resType.ToLite();
          }
        }
        else
        {
          // Unrecognized reference kinds update only Value and leave the previous success and
          // exception records as they were.
          return;
        }

        resultHolder.CreatedSyntheticVariablesCountWithinCall = createdSyntheticsWithinCall;
        resultHolder.DomainId = stackFrame.GetAppDomainId();
        // The null-forgiving operators rely on the branches above, each of which assigns all three
        // values before reaching here.
        resultHolder.SuccessEvalResult = new IEvaluateResultHolder<TValue>.SuccessEvalInfo(tValue!, resType!, resTypeLite!);
        resultHolder.ExceptionEvalResult = null;
      }
      catch (EvaluatorExceptionThrownException<TValue> e)
      {
        // Every catch replaces the success record with an exception record, so the holder never
        // carries both. The specific evaluator and compilation exceptions come before the general
        // catch.
        resultHolder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(e);
        resultHolder.SuccessEvalResult = null;
      }
      catch (EvaluatorExceptionThrownExceptionBase e)
      {
        resultHolder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(e);
        resultHolder.SuccessEvalResult = null;
      }
      catch (ExpressionCompilationException e)
      {
        resultHolder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(e);
        resultHolder.SuccessEvalResult = null;
      }
      catch (Exception e)
      {
        resultHolder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(e);
        resultHolder.SuccessEvalResult = null;
      }
    }
  }
}
