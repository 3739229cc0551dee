using System.Collections.Generic;
using JetBrains.Util;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// Collects the thread states LLDB asks for before it continues; on continue, Handle keeps the
  /// native threads suspended except those to be kept running.
  /// </summary>
  public class SetThreadStateLLDBCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.SetThreadState, bool>
  {
    private readonly CorDebuggerSession mySession;
    private readonly ILogger myLogger;
    private readonly NativeThreadsStateHolder myNativeThreadsStateHolder;
    private readonly object myLock = new object();
    private readonly List<ulong> myThreadsToKeepResumed = new List<ulong>();
    private bool myIsActive;
    private bool mySuspendRequested;

    public SetThreadStateLLDBCommand(CorDebuggerSession session, ILogger logger, NativeThreadsStateHolder nativeThreadsStateHolder)
    {
      mySession = session;
      myLogger = logger;
      myNativeThreadsStateHolder = nativeThreadsStateHolder;
    }

    public override bool Execute(DotnetDebuggerRequest.SetThreadState arg)
    {
      lock (myLock)
      {
        myIsActive = true;
        if (arg.Suspended)
          mySuspendRequested = true;
        else
          myThreadsToKeepResumed.Add(arg.ThreadId);
      }
      return true;
    }

    public override bool RequiresMainThread => false;

    /// <summary>
    /// No thread state was asked for since the last Reset.
    /// </summary>
    public bool IsNotActive()
    {
      lock (myLock)
        return !myIsActive;
    }

    /// <summary>
    /// Some thread is to stay suspended.
    /// </summary>
    public bool NeedsHandling()
    {
      lock (myLock)
        return mySuspendRequested;
    }

    public void Handle()
    {
      mySession.QueuedTasks.AssertMainThread();
      lock (myLock)
      {
        myLogger.Trace($"Native threads kept running: ({string.Join(", ", myThreadsToKeepResumed)})");
        myNativeThreadsStateHolder.SuspendThreads(myThreadsToKeepResumed);
      }
    }

    public void Reset()
    {
      lock (myLock)
      {
        myThreadsToKeepResumed.Clear();
        myIsActive = false;
        mySuspendRequested = false;
      }
    }
  }
}
