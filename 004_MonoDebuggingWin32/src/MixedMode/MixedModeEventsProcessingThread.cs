/*
 * Runs one background thread that turns native Windows debug events and LLDB notifications into a
 * single ordered stream and drives it through a state machine. Other threads call the Add methods
 * to push events into a blocking queue, and the thread takes them one at a time. Each event is
 * handled according to what LLDB is currently working on: it is written for LLDB through the
 * memory mapper, continued on the CorProcess, or postponed. Out-of-band events that arrive while
 * LLDB holds an in-band event are queued and fed to LLDB one per LLDB continue. A send-to-LLDB
 * request that comes from a pause waits in a single slot until the state returns to waiting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using JetBrains.Collections;
using JetBrains.Diagnostics;
using JetBrains.Interop.Windows.Declarations.Constants;
using JetBrains.Interop.WinApi;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.MixedMode.LLDBCommands;
using Constants = JetBrains.Interop.WinApi.Constants;

namespace Mono.Debugging.Win32.MixedMode
{
  // The _crux_ class coordinating events between ICorDebug, with its way of processing events and LLDB, with its own way.
  //
  // Previously, when LLDB returned the control to ICorDebug after a break,
  // there was no way to synchronize the event processing ordering,
  // and we couldn't tell LLDB to wait until ICorDebug finished processing the event.
  // But now this class reverts the event processing order.
  public partial class MixedModeEventsProcessingThread
  {
    /// <summary>
    /// Records which event LLDB is holding, and so how the next Windows event, LLDB continue or
    /// detach is answered.
    /// </summary>
    private enum State
    {
      /// <summary>
      /// Nothing is outstanding, so the next Windows event is handed straight to LLDB.
      /// </summary>
      LLDBWaitsForDebugEvent,
      /// <summary>
      /// LLDB holds an in-band event that is still uncontinued on the CorProcess; Windows events
      /// that arrive now are postponed.
      /// </summary>
      LLDBProcessesInBoundEvent,
      /// <summary>
      /// Set for first-chance exceptions; it is treated like the in-band state, except that a
      /// send-to-LLDB request must come from a pause and is postponed.
      /// </summary>
      LLDBProcessesInBoundEventExpectedToJustContinueDebugEvent,
      /// <summary>
      /// LLDB holds an out-of-band event; its LLDB continue is answered with Continue(1) and a
      /// return to waiting.
      /// </summary>
      LLDBProcessesOutBandEvent,
      /// <summary>
      /// LLDB is being fed postponed events while the original in-band event is still pending.
      /// </summary>
      LLDBProcessesPostponedOutOfBandEvent,
      /// <summary>
      /// After a detach, Windows events are only continued on the CorProcess and never reach LLDB.
      /// </summary>
      LLDBDetached,
    }

    private readonly CorDebuggerSession mySession;

    private readonly MemoryMapperManager myMemoryManager;

    private readonly MixedModeThreadsTracker myThreadsTracker;

    private readonly ILogger myLogger;

    /// <summary>
    /// Filled by the Add methods from any thread and consumed only by the processing thread.
    /// </summary>
    private readonly BlockingCollection<IEvent> myEvents = new();

    /// <summary>
    /// Out-of-band events that are already continued on the CorProcess and are held until LLDB can
    /// take them; only the processing thread touches this queue.
    /// </summary>
    private readonly Queue<WinDebugEvent> myPostponedWinEvents = new();

    /// <summary>
    /// Becomes true at the first in-band breakpoint or single-step, which is passed to LLDB without
    /// notifying the IDE.
    /// </summary>
    private bool myLoaderBreakpointMet;

    private State myCurrentState;

    /// <summary>
    /// A single slot, so a later postponed request replaces an earlier one.
    /// </summary>
    private SendEventToLLDB? myPostponedSendEventToLLDB;

    private void SetState(State state)
    {
      myCurrentState = state;
      myLogger.Trace($"State is set to {state}");
    }

    public MixedModeEventsProcessingThread(CorDebuggerSession session,
                                           MemoryMapperManager memoryManager,
                                           MixedModeThreadsTracker threadsTracker)
    {
      mySession = session;
      myMemoryManager = memoryManager;
      myLogger = session.Logger.GetSublogger("MixedModeEventsProcessingThread");
      SetState(State.LLDBWaitsForDebugEvent);

      myThreadsTracker = threadsTracker;

      // Exceptions other than cancellation are logged per event; cancellation ends the loop and
      // falls through to the termination handling below.
      var thread = new Thread(() =>
      {
        try
        {
          while (true)
          {
            var ev = GetNextEvent();
            try
            {
              LoopBody(ev);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
              // An event that can't be handled is logged; the thread goes on with the next one.
              myLogger.Error(ex);
            }
          }
        }
        catch (OperationCanceledException)
        {
          myLogger.Trace("Processing of events was cancelled");
          // When the wait is cancelled, a pending detach may still be queued; it is run first, so
          // that the outstanding event is continued and the state becomes detached before the
          // remaining events are replayed.
          var termination = myEvents.FirstOrDefault(ev => ev is LLDBDetaches);
          if (termination != null)
          {
            myLogger.Trace("Termination event didn't get a chance to be processed, processing it now");
            LoopBody(termination);
            // Events are boxed in the collection, so this reference check skips only the instance
            // already handled. Any other detach instance in the queue is still replayed.
            foreach (var ev in myEvents)
            {
              if (!ReferenceEquals(ev, termination))
                LoopBody(ev);
            }
          }
        }
        catch (Exception ex)
        {
          myLogger.Error(ex);
        }
      })
      {
        Name = "MixedModeEventsProcessingThread"
      };
      thread.Start();
    }

    /// <summary>
    /// Returns the postponed send-to-LLDB request only once the state is back to waiting. Otherwise
    /// it blocks on the queue until an event arrives or the session lifetime cancels the wait.
    /// </summary>
    private IEvent GetNextEvent()
    {
      // Process last event we postponed last time as we was waiting for corProcess process events
      if (myPostponedSendEventToLLDB is { } debugEventRef && myCurrentState == State.LLDBWaitsForDebugEvent)
      {
        myLogger.Trace("Take postponed send-to-lldb event and process it next");
        myPostponedSendEventToLLDB = default;
        return debugEventRef;
      }

      return myEvents.Take(mySession.Lifetime);
    }

    private void LoopBody(IEvent ev)
    {
      myLogger.Trace($"Processing {ev} event, current state is {myCurrentState}");

      switch (ev)
      {
        case WinDebugEvent winEvent:
        {
          switch (myCurrentState)
          {
            case State.LLDBWaitsForDebugEvent:
              // Out-of-band exception events are continued at once inside ProcessOutOfBandEvent,
              // which returns false, so the state stays waiting.
              if (winEvent.OutOfBand)
              {
                if (!ProcessOutOfBandEvent(winEvent.Event))
                  break;

                SetState(State.LLDBProcessesOutBandEvent);
                return;
              }

              // A false result means ProcessInBandEvent has already set the state itself, so the
              // state must not be overwritten here.
              if (!ProcessInBandEvent(winEvent.Event))
                break;

              SetState(State.LLDBProcessesInBoundEvent);
              return;

            case State.LLDBDetached:
              mySession.CorProcess.Continue(winEvent.OutOfBand.ToInt());
              break;
            case State.LLDBProcessesInBoundEvent:
            case State.LLDBProcessesInBoundEventExpectedToJustContinueDebugEvent:

              // An in-band event during managed evaluation is continued on the main thread and
              // never reaches LLDB, leaving the state unchanged.
              var skip = SkipInBandEventOnEvaluating(winEvent);
              if (skip)
                break;

              // LLDB is busy, so the event is queued and continued right away; the state is left
              // as is so that the next LLDB continue drains the queue.
              ProcessOutOfBandEvent(winEvent.Event, postpone: true);
              return;
            case var _:
              ThrowEventIsNotExpected(ev);
              break;
          }

          break;
        }
        case SendEventToLLDB sendEvent:
        {
          switch (myCurrentState)
          {
            case State.LLDBWaitsForDebugEvent:
            case State.LLDBProcessesInBoundEvent:
              SetState(State.LLDBProcessesInBoundEvent);
              WriteDebugEventForLLDB(sendEvent.Event);
              return;
            case State.LLDBProcessesInBoundEventExpectedToJustContinueDebugEvent:
            case State.LLDBProcessesOutBandEvent:
            // Nothing is written to LLDB here. The request is replayed by GetNextEvent once the
            // state returns to waiting.
            case State.LLDBProcessesPostponedOutOfBandEvent:
              // We have postponed a request to resume debugging thread from lldb being paused,
              // We can only send it to LLDB when that process request was finished.
              if (!sendEvent.IsFromPause)
                throw new AssertionException(
                  $"Not expected {nameof(SendEventToLLDB)} came not from processing lldb pause, it is an unexpected case");

              myLogger.Trace("Can't process send-to-lldb event now, postponing it until we can do it");
              myPostponedSendEventToLLDB = sendEvent;
              break;
            case var _:
              ThrowEventIsNotExpected(ev);
              break;
          }

          break;
        }
        case LLDBContinuesFromDebugEvent:
        {
          switch (myCurrentState)
          {
            case State.LLDBWaitsForDebugEvent:
              break;
            // For example, with two queued events A and B, this state is entered with A already
            // written; this continue writes B, and the next one finds the queue empty and
            // continues the in-band event.
            case State.LLDBProcessesPostponedOutOfBandEvent:
            {
              // Postponed events are fed one per LLDB continue; the in-band event is continued
              // only once LLDB continues with the queue empty, after it has handled the last one.
              if (myPostponedWinEvents.TryDequeue(out var winDebugEvent))
              {
                WriteDebugEventForLLDB(winDebugEvent.Event);
                break;
              }

              // The state is set first so that ContinueInBandEvent, which finds the queue empty,
              // goes to waiting and resumes the unmanaged process.
              SetState(State.LLDBProcessesInBoundEvent);
              ContinueInBandEvent();
              break;
            }
            case State.LLDBProcessesInBoundEvent:
            case State.LLDBProcessesInBoundEventExpectedToJustContinueDebugEvent:
            {
              ContinueInBandEvent();
              break;
            }
            case State.LLDBProcessesOutBandEvent:
            {
              mySession.CorProcess.Continue(1);
              SetState(State.LLDBWaitsForDebugEvent);
              break;
            }
            case var _:
              ThrowEventIsNotExpected(ev);
              break;
          }

          break;
        }
        case LLDBDetaches _:
        {
          switch (myCurrentState)
          {
            // Only the state decides what is continued here; when LLDB holds nothing, as in the
            // waiting state, no continue is issued.
            case State.LLDBProcessesInBoundEvent:
            case State.LLDBProcessesInBoundEventExpectedToJustContinueDebugEvent:
              mySession.CorProcess.Continue(0);
              break;
            case State.LLDBProcessesOutBandEvent:
            case State.LLDBProcessesPostponedOutOfBandEvent:
              // Postponed events were already continued when queued, so in that state the event
              // left outstanding is the in-band one and Continue(0) is used; a plain out-of-band
              // event gets Continue(1).
              var isOutOfBand = myCurrentState == State.LLDBProcessesPostponedOutOfBandEvent;
              mySession.CorProcess.Continue((!isOutOfBand).ToInt());
              SetState(State.LLDBWaitsForDebugEvent);
              break;
          }

          // Session shutdown runs on the main thread, while the state is switched here at once so
          // that later events are just continued.
          mySession.QueuedTasks.QueueRuntimeEventToMainThread("Terminating mixed-mode debugging session",
            () =>
            {
              mySession.CancelOnGoingOperations(CancellationPolicy.CancelMethodAndVariableEvaluation);
              mySession.Exit();
            });
          SetState(State.LLDBDetached);
          break;
        }
        case var _:
        {
          throw new IndexOutOfRangeException($"Handler for {ev.GetType()} is not implemented");
        }
      }
    }

    /// <summary>
    /// Called when LLDB continues from an in-band event: a queued out-of-band event is handed to
    /// LLDB first, and the unmanaged continue waits until the queue is empty.
    /// </summary>
    private void ContinueInBandEvent()
    {
      if (myPostponedWinEvents.TryDequeue(out var evFromPostponed))
      {
        WriteDebugEventForLLDB(evFromPostponed.Event);
        SetState(State.LLDBProcessesPostponedOutOfBandEvent);
      }
      else
      {
        SetState(State.LLDBWaitsForDebugEvent);

        UnManagedContinue();
      }
    }

    /// <summary>
    /// Returns true only when the event was written for LLDB and is still uncontinued. Exception
    /// events and postponed events are continued here with Continue(1) and return false.
    /// </summary>
    private bool ProcessOutOfBandEvent(DEBUG_EVENT ev, bool postpone = false)
    {
      // can't stop here in a synchronized state
      if (ev.dwDebugEventCode is (uint)Constants.DebugEventCode.EXCEPTION_DEBUG_EVENT)
      {
        myLogger.Trace("Continue from EXCEPTION_SINGLE_STEP because ICorDebug can't stop here in a synchronized state");
        mySession.CorProcess.Continue(1);
        return false;
      }

      // Thread creation and exit are reported to the threads tracker on the main thread, whether
      // or not the event is postponed.
      if (ev.dwDebugEventCode is (uint)Constants.DebugEventCode.CREATE_THREAD_DEBUG_EVENT or (uint)Constants.DebugEventCode.EXIT_THREAD_DEBUG_EVENT)
        mySession.QueuedTasks.QueueRuntimeEventToMainThread("New thread event received", () => myThreadsTracker.OnThreadsChange(ev));

      var lldbEv = CorMixedModeUtils.PrepareEventForLldb(ev, CorMixedModeUtils.AsCor(mySession.MixedModeHost).LLDBProcess);

      if (postpone)
      {
        myLogger.Info("We have postponed an event");
        myPostponedWinEvents.Enqueue(new WinDebugEvent(lldbEv, OutOfBand: true));
        mySession.CorProcess.Continue(1);
        return false;
      }

      WriteDebugEventForLLDB(lldbEv);
      return true;
    }

    /// <summary>
    /// Returns true for breakpoints and single-steps so that the caller sets the in-band state.
    /// Other exceptions set their own state and return false.
    /// </summary>
    private bool ProcessInBandEvent(DEBUG_EVENT ev)
    {
      AssertOnlyExceptionCanBeInBound(ev, outOfBand: false);
      var lldbEv = CorMixedModeUtils.PrepareEventForLldb(ev, CorMixedModeUtils.AsCor(mySession.MixedModeHost).LLDBProcess);

      switch ((DebugExceptionCode)ev.u.Exception.ExceptionRecord.ExceptionCode)
      {
        default:

          WriteDebugEventForLLDB(lldbEv);

          // A first-chance exception records its code on the host and waits for LLDB to continue.
          // A last-chance exception also reports a native stop to the IDE.
          if (ev.u.Exception.dwFirstChance.ToBool()) // first chance exception
          {
            SetState(State.LLDBProcessesInBoundEventExpectedToJustContinueDebugEvent);

            var code = (DebugExceptionCode)ev.u.Exception.ExceptionRecord.ExceptionCode;
            CorMixedModeUtils.AsCor(mySession.MixedModeHost).FirstChanceExceptionCode = code;
          }
          else
          {
            SetState(State.LLDBProcessesInBoundEvent);
            mySession.QueuedTasks.QueueRuntimeEventToMainThread("Native last chance exception event",
                                                                () => CorMixedModeUtils.SendStopNativeEventToIdea(mySession, ev.dwThreadId));
          }

          return false;

        case DebugExceptionCode.EXCEPTION_BREAKPOINT:
        case DebugExceptionCode.EXCEPTION_SINGLE_STEP:
          // Clears the thread's current unmanaged exception before LLDB sees the event, in line
          // with ICorDebugProcess.ClearCurrentException.
          mySession.CorProcess.ClearCurrentException((int)ev.dwThreadId);
          // Only the first breakpoint or single-step skips the IDE stop notification; every later
          // one notifies the IDE and is also written for LLDB.
          if (!myLoaderBreakpointMet)
          {
            WriteDebugEventForLLDB(lldbEv);
            myLoaderBreakpointMet = true;
          }
          else
          {
            mySession.QueuedTasks.QueueRuntimeEventToMainThread("Native event", () => CorMixedModeUtils.SendStopNativeEventToIdea(mySession, ev.dwThreadId));
            WriteDebugEventForLLDB(lldbEv);
          }

          return true;
      }
    }

    private void WriteDebugEventForLLDB(DEBUG_EVENT ev)
    {
      myMemoryManager.WriteEventToBeProcessedByLldb(ev);
    }

    private static void AssertOnlyExceptionCanBeInBound(DEBUG_EVENT ev, bool outOfBand)
    {
    }

    /// <summary>
    /// Queued to the main thread, where the suspended native threads are resumed before the session
    /// continues from LLDB.
    /// </summary>
    private void UnManagedContinue()
    {
      myLogger.Info("Processing an unmanaged continue");
      mySession.QueuedTasks.QueueRuntimeEventToMainThread("Unmanaged continue",
                                                          () =>
                                                          {
                                                            CorMixedModeUtils.AsCor(mySession.MixedModeHost).ResumeSuspendedNativeThreadsForManagedEvaluation();
                                                            mySession.ContinueFromLLDB();
                                                          });
    }

    /// <summary>
    /// Returns false for out-of-band events and outside evaluation. Otherwise it queues the
    /// continue on the main thread and returns true.
    /// </summary>
    private bool SkipInBandEventOnEvaluating(WinDebugEvent inBandEvent)
    {
      if (inBandEvent.OutOfBand || !mySession.IsEvaluating)
        return false;

      myLogger.Trace("Received an in-band event while managed evaluation");
      mySession.QueuedTasks.QueueRuntimeEventToMainThread("Continue from exception event while managed evaluation",
                                                          () =>
                                                          {
                                                            var ev = inBandEvent.Event;
                                                            // A breakpoint hit during evaluation is passed to
                                                            // SkipBreakpointOnEvaluation before the in-band
                                                            // Continue(0).
                                                            if ((DebugExceptionCode)ev.u.Exception.ExceptionRecord.ExceptionCode == DebugExceptionCode.EXCEPTION_BREAKPOINT)
                                                              CorMixedModeUtils.SkipBreakpointOnEvaluation(mySession, ev);

                                                            mySession.CorProcess.Continue(0);
                                                            mySession.OnDebuggerOutput(false, $"Native exception during managed evaluation continued. {DebugEventUtil.PresentException(ev)}");
                                                          });
      return true;
    }

    /// <summary>
    /// Inside the loop this exception is caught and logged, and the state is left as it was.
    /// </summary>
    private void ThrowEventIsNotExpected(IEvent ev)
    {
      throw new InvalidOperationException($"Transition from {myCurrentState} by {ev} is not expected");
    }

    /// <summary>
    /// Producer methods are callable from any thread; they only enqueue, and all handling happens
    /// on the processing thread in arrival order.
    /// </summary>
    public void AddWindowsEvent(DEBUG_EVENT ev, bool outOfBand)
    {
      myEvents.Add(new WinDebugEvent(ev, outOfBand));
    }

    public void AddSendStopEventToLLDB(DEBUG_EVENT ev, bool isFromPause)
    {
      myEvents.Add(new SendEventToLLDB(ev, isFromPause));
    }

    public void AddLLDBContinueFromDebugEvent()
    {
      myEvents.Add(new LLDBContinuesFromDebugEvent());
    }

    public void AddLLDBDetachEvent()
    {
      myEvents.Add(new LLDBDetaches());
    }

    /// <summary>
    /// The event kinds dispatched by LoopBody; any other IEvent there raises
    /// IndexOutOfRangeException.
    /// </summary>
    private record struct WinDebugEvent(DEBUG_EVENT Event, bool OutOfBand) : IEvent;

    private record struct SendEventToLLDB(DEBUG_EVENT Event, bool IsFromPause) : IEvent;

    private record struct LLDBContinuesFromDebugEvent : IEvent;

    private record struct LLDBDetaches : IEvent;
  }
}
