/*
 * Runs a Cor session in mixed mode over the in-memory process and talks to it from LLDB's side of
 * the channel, checking how native debug events are relayed to LLDB and how LLDB's continue,
 * detach and thread-state requests act on the process. The constructor builds one managed thread
 * whose frame carries a 64-bit context, starts a sleeping process whose id both the LLDBProcess
 * and the worker options use, attaches, and marks the session ready. Each test then raises events
 * on the process, reads them through LLDB, answers with requests and polls process counters until
 * they settle. The boolean passed with each raised event selects out-of-band delivery, visible
 * later in LastContinueOutOfBand.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using JetBrains.Debugger.CorApi.InMemory;
using JetBrains.Interop.WinApi;
using JetBrains.Interop.Windows.Declarations.Constants;
using LLDB;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.MixedMode;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.MixedMode;
using Mono.Debugging.Win32.ThreadContexts;
using Mono.Debugging.Win32.ThreadContexts.X64;
using Xunit;

namespace Mono.Debugging.Tests.Win32
{
  /// <summary>
  /// A Cor session in mixed mode over the in-memory process, with LLDB's stand-in at the other end
  /// of the channel; a sleeping process stands for LLDB's process.
  /// </summary>
  public class CorMixedModeTests : IDisposable
  {
    /// <summary>
    /// Exception events are always raised on the managed thread; created threads default to
    /// NativeThreadId.
    /// </summary>
    private const uint ManagedThreadId = 7;
    private const uint NativeThreadId = 100;
    private const uint AccessViolation = 0xC0000005;

    /// <summary>
    /// Only its id is used: it keys the LLDB channel and the mixed-mode options, and Dispose kills
    /// it.
    /// </summary>
    private readonly Process myLLDBProcess = Process.Start(new ProcessStartInfo("sleep", "600") { UseShellExecute = false });
    private readonly CorDebugProcess myProcess = new CorDebugProcess { Id = 42 };
    private readonly IContainer myContainer;
    private readonly CorDebuggerSession mySession;
    private readonly LLDBProcess myLLDB;

    public CorMixedModeTests()
    {
      var thread = new CorDebugThread(myProcess, ManagedThreadId);
      thread.Frames.Add(new CorDebugILFrame(new CorDebugFunction(new CorDebugModule("App.dll"), 0x06000001), 0)
      {
        // Rip 0x401000 is the instruction pointer later reported to LLDB as the exception address.
        Context = CorContextProcessor.ToBytes(new Context64 { Rip = 0x401000 })
      });
      myLLDB = new LLDBProcess(myLLDBProcess.Id);
      myContainer = DebuggerSessionContainer.Build(CorDebuggerType.Instance, myProcess,
        new MixedModeDebuggerWorkerOptions { IsMixedMode = true, LLDBProcessId = myLLDBProcess.Id });
      mySession = (CorDebuggerSession)myContainer.Resolve<IDebuggerSession>();

      // The attach request goes out on a pool thread before Run, so neither side blocks the other;
      // Result waits for the session's answer.
      var attach = Task.Run(() => Request(new DotnetDebuggerRequest.DebugActiveProcess { ProcessId = 42 }));
      mySession.Run(new DebuggerStartInfo(), null);
      Assert.True(attach.Result);
      mySession.MixedModeHost.AsCor().SetIdeaAwareOfDotnetDebuggerReady();
      mySession.GetThreads();
    }

    /// <summary>
    /// The session exits before the container and the LLDB channel are disposed, and the sleeping
    /// process is killed last.
    /// </summary>
    public void Dispose()
    {
      mySession.Exit();
      myContainer.Dispose();
      myLLDB.Dispose();
      myLLDBProcess.Kill();
    }

    [Fact]
    public void PassesNativeEventsToLLDBAndFollowsItsRequests()
    {
      var handle = new IntPtr(0x5100);
      // Raised out of band; after LLDB's continue the process was continued out of band, and the
      // count of 2 includes the resume from Run.
      myProcess.RaiseDebugEvent(CreateThreadEvent(handle), true);
      var created = myLLDB.ReadEvent();
      Assert.Equal((uint)Constants.DebugEventCode.CREATE_THREAD_DEBUG_EVENT, created.dwDebugEventCode);
      Assert.Equal(NativeThreadId, created.dwThreadId);
      ContinueFromLLDB();
      WaitUntil(() => myProcess.LastContinueOutOfBand == 1 && myProcess.ContinueCount == 2);

      // An in-band breakpoint on the managed thread: its exception state is cleared and the
      // process stays stopped until LLDB continues.
      myProcess.RaiseDebugEvent(ExceptionEvent((uint)DebugExceptionCode.EXCEPTION_BREAKPOINT, true), false);
      Assert.Equal((uint)DebugExceptionCode.EXCEPTION_BREAKPOINT, myLLDB.ReadEvent().u.Exception.ExceptionRecord.ExceptionCode);
      Assert.Equal(new[] { (int)ManagedThreadId }, myProcess.ClearedExceptionThreadIds);
      // Even after an evaluation round trip on the main thread, the native thread from the create
      // event remains suspended once and the process stays stopped.
      OnMainThread(() =>
      {
        mySession.StartEvaluation("x + 1");
        mySession.OnEndEvaluation();
      });
      Assert.Equal(1u, Kernel32Dll.GetSuspendCount(handle));
      Assert.False(myProcess.IsRunning);

      // LLDB's continue of the in-band event resumes the process in band and brings the native
      // thread's suspend count back to 0.
      ContinueFromLLDB();
      WaitUntil(() => myProcess.IsRunning);
      Assert.Equal(0, myProcess.LastContinueOutOfBand);
      Assert.Equal(0u, Kernel32Dll.GetSuspendCount(handle));

      // Detach ends the session and terminates the process.
      Assert.True(Request(new DotnetDebuggerRequest.Detach()));
      WaitUntil(() => mySession.HasExited);
      Assert.True(myProcess.HasTerminated);
    }

    [Fact]
    public void KeepsHandlingEventsAfterAnUnexpectedOneAndContinuesOnDetachFromAFirstChanceException()
    {
      myProcess.RaiseDebugEvent(CreateThreadEvent(new IntPtr(0x5200)), true);
      myLLDB.ReadEvent();
      // A second create-thread event arrives while LLDB has not yet read it; a single continue
      // still brings the count to 2, so handling goes on.
      myProcess.RaiseDebugEvent(CreateThreadEvent(new IntPtr(0x5201)), true);
      ContinueFromLLDB();
      WaitUntil(() => myProcess.LastContinueOutOfBand == 1 && myProcess.ContinueCount == 2);

      myProcess.RaiseDebugEvent(ExceptionEvent(AccessViolation, true), false);
      Assert.Equal(AccessViolation, myLLDB.ReadEvent().u.Exception.ExceptionRecord.ExceptionCode);
      // Detaching while LLDB holds a first-chance access violation still continues it once, in
      // band, taking the count to 3.
      Assert.True(Request(new DotnetDebuggerRequest.Detach()));
      WaitUntil(() => mySession.HasExited);
      Assert.Equal(3, myProcess.ContinueCount);
      Assert.Equal(0, myProcess.LastContinueOutOfBand);
    }

    [Fact]
    public void ReportsAManagedStopAsTheFirstChanceNativeExceptionOnce()
    {
      myProcess.RaiseDebugEvent(ExceptionEvent(AccessViolation, true), false);
      myLLDB.ReadEvent();
      ContinueFromLLDB();
      WaitUntil(() => myProcess.IsRunning);

      var thread = mySession.ThreadsManager.GetThreadById(ManagedThreadId);
      // A managed exception stop on thread 7 is reported to LLDB as the earlier access violation,
      // first chance, at the frame's Rip.
      mySession.OnTargetEvent(new TargetEventArgs(TargetEventType.ExceptionThrown) { Thread = thread, IsStopEvent = true });
      var exception = myLLDB.ReadEvent().u.Exception;
      Assert.Equal(AccessViolation, exception.ExceptionRecord.ExceptionCode);
      Assert.Equal(1u, exception.dwFirstChance);
      Assert.Equal(0x401000ul, GetAddress(exception));
      ContinueFromLLDB();

      // A second managed stop is reported as a breakpoint instead, so the remembered native
      // exception is used only once.
      mySession.OnTargetEvent(new TargetEventArgs(TargetEventType.ExceptionThrown) { Thread = thread, IsStopEvent = true });
      Assert.Equal((uint)DebugExceptionCode.EXCEPTION_BREAKPOINT, myLLDB.ReadEvent().u.Exception.ExceptionRecord.ExceptionCode);
    }

    [Fact]
    public void ContinuesWithTheThreadStatesLLDBAskedFor()
    {
      var handle = new IntPtr(0x5300);
      myProcess.RaiseDebugEvent(CreateThreadEvent(handle), true);
      myLLDB.ReadEvent();
      ContinueFromLLDB();
      WaitUntil(() => myProcess.ContinueCount == 2);

      // Thread state requests take effect at the next continue, which is why each is followed by a
      // fresh event and continue before the suspend count is read.
      Assert.True(Request(new DotnetDebuggerRequest.SetThreadState { ThreadId = NativeThreadId, Suspended = false }));
      myProcess.RaiseDebugEvent(CreateThreadEvent(new IntPtr(0x5301), NativeThreadId + 1), true);
      myLLDB.ReadEvent();
      ContinueFromLLDB();
      WaitUntil(() => myProcess.ContinueCount == 3);
      Assert.Equal(0u, Kernel32Dll.GetSuspendCount(handle));

      Assert.True(Request(new DotnetDebuggerRequest.SetThreadState { ThreadId = NativeThreadId, Suspended = true }));
      myProcess.RaiseDebugEvent(CreateThreadEvent(new IntPtr(0x5302), NativeThreadId + 2), true);
      myLLDB.ReadEvent();
      ContinueFromLLDB();
      WaitUntil(() => myProcess.ContinueCount == 4);
      Assert.Equal(1u, Kernel32Dll.GetSuspendCount(handle));
    }

    [Fact]
    public void FeedsPostponedEventsToLLDBBeforeContinuingTheInBandOne()
    {
      myProcess.RaiseDebugEvent(ExceptionEvent((uint)DebugExceptionCode.EXCEPTION_BREAKPOINT, true), false);
      myLLDB.ReadEvent();
      // Both out-of-band events are continued at once, raising the count to 3, and are kept back
      // for LLDB while it still holds the breakpoint.
      myProcess.RaiseDebugEvent(CreateThreadEvent(new IntPtr(0x5400), NativeThreadId + 1), true);
      myProcess.RaiseDebugEvent(CreateThreadEvent(new IntPtr(0x5401), NativeThreadId + 2), true);
      WaitUntil(() => myProcess.ContinueCount == 3);

      // Each LLDB continue releases the next postponed event, in arrival order.
      ContinueFromLLDB();
      Assert.Equal(NativeThreadId + 1, myLLDB.ReadEvent().dwThreadId);
      ContinueFromLLDB();
      Assert.Equal(NativeThreadId + 2, myLLDB.ReadEvent().dwThreadId);
      // The breakpoint stays held while LLDB handles the last postponed event.
      Thread.Sleep(200);
      // Waiting for an empty action on the main thread gives the session time to act before the
      // count is checked.
      OnMainThread(() => { });
      Assert.Equal(3, myProcess.ContinueCount);

      // Only after the last postponed event is continued does the breakpoint get its in-band
      // continue, making the count 4.
      ContinueFromLLDB();
      WaitUntil(() => myProcess.ContinueCount == 4);
      Assert.Equal(0, myProcess.LastContinueOutOfBand);
    }

    /// <summary>
    /// Unsafe because the record's exception address is a pointer.
    /// </summary>
    private static unsafe ulong GetAddress(DEBUG_EVENT.EXCEPTION_DEBUG_INFO exception) => (ulong)exception.ExceptionRecord.ExceptionAddress;

    private void ContinueFromLLDB()
    {
      Assert.True(Request(new DotnetDebuggerRequest.ContinueDebugEvent { ContinueStatus = Constants.DebugContinueStatus.DBG_CONTINUE }));
    }

    /// <summary>
    /// Sends the request under the kind KindOf gives for its type and returns LLDB's boolean
    /// answer.
    /// </summary>
    private bool Request<TRequest>(TRequest request) where TRequest : struct
    {
      return myLLDB.Request<TRequest, bool>(DotnetDebuggerRequest.KindOf(typeof(TRequest)), request);
    }

    /// <summary>
    /// Runs the action on the session's main thread and waits up to 10 seconds; an exception is
    /// caught there and turned into an assertion failure here, where xUnit can see it.
    /// </summary>
    private void OnMainThread(Action action)
    {
      Exception failure = null;
      using (var done = new ManualResetEventSlim())
      {
        mySession.QueuedTasks.QueueRuntimeEventToMainThread("test", () =>
        {
          try
          {
            action();
          }
          catch (Exception e)
          {
            failure = e;
          }
          done.Set();
        });
        Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
      }
      Assert.Null(failure);
    }

    /// <summary>
    /// Polls every 10 ms and fails with "timed out" after 10 seconds.
    /// </summary>
    private static void WaitUntil(Func<bool> condition)
    {
      var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(10);
      while (!condition())
      {
        Assert.True(DateTime.UtcNow < deadline, "timed out");
        Thread.Sleep(10);
      }
    }

    /// <summary>
    /// Process id 42 matches the in-memory process; the handle is what the suspend-count checks
    /// read.
    /// </summary>
    private static unsafe DEBUG_EVENT CreateThreadEvent(IntPtr handle, uint threadId = NativeThreadId)
    {
      var debugEvent = new DEBUG_EVENT { dwDebugEventCode = (uint)Constants.DebugEventCode.CREATE_THREAD_DEBUG_EVENT, dwThreadId = threadId, dwProcessId = 42 };
      debugEvent.u.CreateThread.hThread = (void*)handle;
      return debugEvent;
    }

    private static DEBUG_EVENT ExceptionEvent(uint code, bool firstChance)
    {
      var debugEvent = new DEBUG_EVENT { dwDebugEventCode = (uint)Constants.DebugEventCode.EXCEPTION_DEBUG_EVENT, dwThreadId = ManagedThreadId, dwProcessId = 42 };
      debugEvent.u.Exception.ExceptionRecord.ExceptionCode = code;
      debugEvent.u.Exception.dwFirstChance = firstChance ? 1u : 0u;
      return debugEvent;
    }
  }
}
