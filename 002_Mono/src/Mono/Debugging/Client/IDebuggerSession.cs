using System;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// A debugger session as its host drives it: starts the program, controls it and reports what
  /// happens to it.
  /// </summary>
  public interface IDebuggerSession
  {
    event EventHandler<TargetEventArgs> TargetEvent;

    IDebuggerSessionOptions Options { get; }

    bool IsRunning { get; }

    bool HasExited { get; }

    void Run(DebuggerStartInfo startInfo, IDebuggerSessionOptions options);

    void Continue();

    void Stop();

    void Exit();
  }
}
