/*
 * Extension methods on stack frames that evaluate expressions under adjusted options, switch a
 * frame between symbol sources, and reach internal views of the frame, its session, thread, locals
 * and arguments. The expression overloads taking a bool or a modifier go through
 * InvokeWithChangedOptions. That method passes the caller's modifier to MutableCloneWith on the
 * session's evaluation options and hands the result of ToEvaluationOptions to the frame's own
 * EvaluateExpression. Most internal accessors are plain casts, so a frame or session of another
 * implementation raises InvalidCastException. GetAppDomainId and GetThread throw their own
 * exception types instead.
 */
using System;
using System.Linq;
using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using MetadataLite.API;
using TypeSystem;

namespace Mono.Debugging.Client.CallStacks
{
  public static class IStackFrameEx
  {
    public static ulong GetAppDomainId(this IStackFrame stackFrame)
    {
      // The "as" yields null for a frame that isn't IStackFrameInternal, and a null frame also
      // yields null. The ?? turns both cases into ArgumentOutOfRangeException rather than a cast
      // or null-reference error.
      return ((stackFrame as IStackFrameInternal)
              ?? throw new ArgumentOutOfRangeException(nameof(stackFrame), "The stack frame must be IStackFrameInternal")).PhysicalAdapter.AppDomainId;
    }

    public static IValue EvaluateExpression(this IStackFrame frame, string expression, bool evaluateMethods)
    {
      // Only AllowTargetInvoke is set from the flag. Every other option keeps the value that
      // MutableCloneWith starts from in the session's evaluation options.
      return EvaluateExpression(frame, expression, options => { options.AllowTargetInvoke = evaluateMethods; });
    }

    public static IValue EvaluateExpression(this IStackFrame frame, string expression)
    {
      // Uses the session's EvaluationOptions as they are, with no modifier step.
      return frame.EvaluateExpression(expression, frame.DebuggerSession.EvaluationOptions);
    }

    public static IValue EvaluateExpression(this IStackFrame frame, string                              expression,
                                            [NotNull] Action<IMutableEvaluationOptions> optionsModifier)
    {
      return frame.InvokeWithChangedOptions(optionsModifier, opt => frame.EvaluateExpression(expression, opt));
    }

    public static IStackFrame UseExternalSymbols(this IStackFrame frame)
    {
      // The ?. skips the symbol promotion when the frame has no ModuleInfo, but SetOptions still
      // runs. The frame is returned so the call can be chained.
      frame.ModuleInfo?.Symbols.PromoteExternalSymbols();

      frame.SetOptions(new FramePropertiesCalculationOptions(SymbolsSourceType.All));

      return frame;
    }

    public static IStackFrame UseInternalSymbols(this IStackFrame frame)
    {
      // Mirror of UseExternalSymbols: it demotes external symbols and narrows the frame options to
      // SymbolsSourceType.Clr.
      frame.ModuleInfo?.Symbols.DemoteExternalSymbols();

      frame.SetOptions(new FramePropertiesCalculationOptions(SymbolsSourceType.Clr));

      return frame;
    }

    [NotNull]
    public static IStackFrameInternal ToInternal(this IStackFrame frame)
    {
      // A hard cast, so a frame of another implementation throws InvalidCastException here, unlike
      // the ArgumentOutOfRangeException from GetAppDomainId.
      return (IStackFrameInternal)frame;
    }

    [NotNull]
    public static IStackFrame<T> ToTyped<T>(this IStackFrame frame)
    {
      return (IStackFrame<T>)frame;
    }

    [CanBeNull]
    public static IReifiedType GetContainingReifiedType(this IStackFrame frame)
    {
      // Goes through ToInternal, so the frame must be IStackFrameInternal. The containing type may
      // be null, as the attribute states.
      return frame.ToInternal().PhysicalAdapter.ContainingType;
    }

    [CanBeNull]
    public static IMetadataMethodLite GetMetadataMethodLite(this IStackFrame frame)
    {
      return frame.ToInternal().PhysicalAdapter.Method;
    }

    /// <summary>
    /// Any caller-supplied modifier goes through here. Whatever MutableCloneWith returns is
    /// converted back with ToEvaluationOptions before the action runs.
    /// </summary>
    private static T InvokeWithChangedOptions<T>(this IStackFrame                    frame,
                                                 [NotNull] Action<IMutableEvaluationOptions>      optionsModifier,
                                                 Func<IEvaluationOptions, T> action)
    {
      // clone with changes
      var newOptions = frame.DebuggerSession.Options.EvaluationOptions.MutableCloneWith(optionsModifier);

      // evaluate
      return action(newOptions.ToEvaluationOptions());
    }

    public static IDebuggerSessionInternal<TValue> GetSessionInternal<TValue>(this IStackFrame frame)
      where TValue : class
    {
      // The cast fails with InvalidCastException when the session's TValue differs from the one
      // requested.
      return (IDebuggerSessionInternal<TValue>)frame.DebuggerSession;
    }

    public static IDebuggerSessionInternal GetSessionInternal(this IStackFrame frame)
    {
      return (IDebuggerSessionInternal)frame.DebuggerSession;
    }

    [NotNull]
    public static IThread<TThread> GetThread<TThread>([NotNull] this IStackFrame stackFrame)
    {
      var thread = stackFrame.CallStack.Thread;
      // The message names the thread's actual runtime type, which helps when the TThread requested
      // doesn't match the backend in use.
      return thread
             as IThread<TThread>
             ?? throw new InvalidOperationException($"Cannot cast {thread.GetType()} to {typeof(IThread<TThread>)}");
    }

    [CanBeNull]
    public static IValue FindLocalVariable([NotNull] this IStackFrame frame, [NotNull] IPresentationOptions options,
                                           [NotNull] string name)
    {
      // Matching uses exact, case-sensitive string equality on SimpleName. If two locals share a
      // name, the first one enumerated wins. The result is null when none matches.
      return frame.GetLocalVariables2(options).FirstOrDefault(value => value.SimpleName == name);
    }

    [CanBeNull]
    public static IValue FindArgument([NotNull] this IStackFrame        frame, [NotNull] IValueFetchOptions options,
                                      [NotNull] string name)
    {
      // Same rule as FindLocalVariable, applied to the arguments fetched with the given options.
      return frame.GetArguments2(options).FirstOrDefault(value => value.SimpleName == name);
    }

    [NotNull]
    public static IValueGroup GetSyntheticVariablesGroup(this IStackFrame frame)
    {
      // SingleOrDefault throws InvalidOperationException if two extra values carry the group name.
      // A missing group, or a match that isn't IValueGroup, leaves null, which the next line turns
      // into an exception.
      var variables = frame.GetExtraValues()
                .SingleOrDefault(x => x.SimpleName == SyntheticVariableGroup.SyntheticVariablesGroup)
              as IValueGroup;
      return variables ?? throw new InvalidOperationException($"{SyntheticVariableGroup.SyntheticVariablesGroup} group was not added");
    }
  }
}
