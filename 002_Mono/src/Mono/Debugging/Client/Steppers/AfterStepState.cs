/*
 * Abstract snapshot of a thread right after a step completes, which the step handlers query to
 * choose how stepping proceeds. Subclasses answer each question about the stop for a concrete
 * thread type: user code, step-through and hidden markers, step direction, thread id, stack
 * elements and the current sequence point. The base class only holds the thread and the session,
 * and the constructor sets both once.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Client.Steppers;

public abstract class AfterStepState<TThread, TStepContext>
  where TThread : class
  where TStepContext : StepContext<TThread>
{
  protected static readonly ILogger Logger = JetBrains.Util.Logging.Logger.GetLogger<AfterStepState<TThread, TStepContext>>();
  
  [NotNull]
  public readonly IThread<TThread> Thread;

  public IDebuggerSession Session {
    get;
  }

  protected
    AfterStepState([NotNull] IThread<TThread> thread, IDebuggerSession session) {
    Session = session;
    Thread = thread;
  }

  public abstract bool HasQueuedCallbacks(TThread thread);

  public abstract bool IsValid();

  public abstract bool ContinueOnStepIn();
  
  public abstract bool IsUserCode();

  public abstract bool IsDebuggerStepThrough();

  public abstract bool IsDebuggerHidden();

  public abstract long GetThreadId();

  public abstract IEnumerable<CallStackElementShortInfo> EnumerateCallStackElements();

  public abstract bool IsStepOut();

  public abstract bool IsStepIn();

  public abstract TStepContext CreateStepContext();

  [NotNull]
  public abstract string GetMethodPositionPresentation();

  /// <summary>
  /// May return null; RetryStepIntoStepHandler compares this value with the sequence point captured
  /// before the step.
  /// </summary>
  [CanBeNull]
  public abstract SequencePointState? GetSequencePointState();

  public abstract int CallStackFrameCount { get; }
}
