using System;
using System.Collections.Generic;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// A debugger session as its host drives it: starts the program, controls it and reports what
  /// happens to it.
  /// </summary>
  public interface IDebuggerSession
  {
    event EventHandler<TargetEventArgs> TargetEvent;

    OutputWriterDelegate OutputWriter { get; set; }

    IDebuggerSessionOptions Options { get; }

    IEvaluationOptions EvaluationOptions { get; }

    bool IsRunning { get; }

    bool HasExited { get; }

    IThread ActiveThread { get; }

    IReadOnlyList<IThread> GetThreads();

    void Run(DebuggerStartInfo startInfo, IDebuggerSessionOptions options);

    void Continue();

    void Stop();

    void Exit();

    /// <summary>
    /// Steps into the calls of the current line.
    /// </summary>
    void StepLine();

    /// <summary>
    /// Steps over the current line.
    /// </summary>
    void NextLine();

    void StepOut();

    /// <summary>
    /// Moves the stopped thread's next statement to the IL offset in its current method and returns
    /// the offset it was set to.
    /// </summary>
    int SetNextStatement(int ilOffset, bool raiseNotification = true);
  }
}
