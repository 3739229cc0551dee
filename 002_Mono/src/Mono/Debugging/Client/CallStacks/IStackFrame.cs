using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// One frame of a call stack.
  /// </summary>
  public interface IStackFrame
  {
    [NotNull]
    ICallStack CallStack { get; }

    [NotNull]
    IStackFrameProperties Properties { get; }

    [NotNull]
    IDebuggerSession DebuggerSession { get; }

    /// <summary>
    /// The module of the frame's method; null where the frame runs no managed code.
    /// </summary>
    [CanBeNull]
    IModuleInfo ModuleInfo { get; }

    /// <summary>
    /// Which symbols the frame's properties are worked out from.
    /// </summary>
    void SetOptions([NotNull] FramePropertiesCalculationOptions options);

    IValue EvaluateExpression([NotNull] string expression, IEvaluationOptions options);

    [NotNull]
    IEnumerable<IValue> GetLocalVariables2([NotNull] IPresentationOptions options);

    [NotNull]
    IEnumerable<IValue> GetArguments2([NotNull] IValueFetchOptions options);

    [NotNull]
    IEnumerable<IValue> GetExtraValues();
  }
}
