// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugThread: an id and a call stack that a
// test fills.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugThread : CorDebugComObject, ICorDebugThread, ICorDebugThread3
  {
    /// <summary>
    /// Adds the thread to process.Threads.
    /// </summary>
    public CorDebugThread(CorDebugProcess process, uint id)
    {
      Process = process;
      Id = id;
      process.Threads.Add(this);
    }

    public CorDebugProcess Process { get; }

    public uint Id { get; }

    /// <summary>
    /// The call stack, top (active) frame first.
    /// </summary>
    public List<CorDebugFrame> Frames { get; } = new List<CorDebugFrame>();

    public ICorDebugChain ActiveChain { get; set; }

    public ICorDebugValue CurrentException { get; set; }

    /// <summary>
    /// Every stepper made by CreateStepper, oldest first.
    /// </summary>
    public List<CorDebugStepper> Steppers { get; } = new List<CorDebugStepper>();

    public uint GetThreadId()
    {
      return Id;
    }

    public ICorDebugProcess GetProcess()
    {
      return Process;
    }

    public ICorDebugFrame GetActiveFrame()
    {
      return Frames.FirstOrDefault();
    }

    public int GetActiveChain(out ICorDebugChain chain)
    {
      chain = ActiveChain;
      return chain != null ? S_OK : E_FAIL;
    }

    public int CreateStepper(out ICorDebugStepper stepper)
    {
      var created = new CorDebugStepper(this);
      Steppers.Add(created);
      stepper = created;
      return S_OK;
    }

    public ICorDebugValue GetCurrentException()
    {
      return CurrentException;
    }

    T ICorDebugThread.QueryInterface<T>()
    {
      return this as T ?? throw new InvalidCastException($"{nameof(CorDebugThread)} does not implement {typeof(T).Name}");
    }

    public int CreateStackWalk(out ICorDebugStackWalk stackWalk)
    {
      stackWalk = new CorDebugStackWalk(Frames.ToArray());
      return S_OK;
    }
  }
}
