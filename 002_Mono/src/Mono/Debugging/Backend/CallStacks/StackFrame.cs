using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// A physical frame of a call stack, over the backend's frame object. What the debugger works out
  /// of the frame from its symbols and metadata comes from the backend that makes the frame; values
  /// and evaluation are kept out of the build.
  /// </summary>
  public class StackFrame<TFrame> : IStackFrame<TFrame>, IStackFrameInternal
  {
    public StackFrame([NotNull] ICallStack callStack, [NotNull] TFrame frame)
    {
      CallStack = callStack;
      Frame = frame;
    }

    public ICallStack CallStack { get; }

    public TFrame Frame { get; }

    public virtual IStackFrameProperties Properties => throw new NotImplementedException();

    public virtual IDebuggerSession DebuggerSession => throw new NotImplementedException();

    public virtual IModuleInfo ModuleInfo => throw new NotImplementedException();

    public virtual IFramePhysicalAdapter PhysicalAdapter => throw new NotImplementedException();

    public virtual void SetOptions(FramePropertiesCalculationOptions options) => throw new NotImplementedException();

    public IValue EvaluateExpression(string expression, IEvaluationOptions options) => throw new NotSupportedException();

    public IEnumerable<IValue> GetLocalVariables2(IPresentationOptions options) => throw new NotSupportedException();

    public IEnumerable<IValue> GetArguments2(IValueFetchOptions options) => throw new NotSupportedException();

    public IEnumerable<IValue> GetExtraValues() => throw new NotSupportedException();
  }
}
