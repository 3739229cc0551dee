// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugProcess: threads, a run state, memory
// blocks and heap layouts that a test fills.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugProcess : CorDebugComObject, ICorDebugProcess, ICorDebugProcess5
  {
    public int Id { get; set; }

    public int HelperThreadId { get; set; }

    /// <summary>
    /// A new CorDebugThread adds itself here.
    /// </summary>
    public List<CorDebugThread> Threads { get; } = new List<CorDebugThread>();

    public bool IsRunning { get; set; }

    public bool HasTerminated { get; private set; }

    public int StopCount { get; private set; }

    public int ContinueCount { get; private set; }

    /// <summary>
    /// The argument of the last Continue: 1 for out of band, 0 otherwise.
    /// </summary>
    public int LastContinueOutOfBand { get; private set; }

    public HashSet<ICorDebugThread> ThreadsWithQueuedCallbacks { get; } = new HashSet<ICorDebugThread>();

    public List<int> ClearedExceptionThreadIds { get; } = new List<int>();

    public HashSet<ulong> TransitionStubs { get; } = new HashSet<ulong>();

    /// <summary>
    /// Blocks of debuggee memory by start address; a read must fall inside one block.
    /// </summary>
    public Dictionary<ulong, byte[]> Memory { get; } = new Dictionary<ulong, byte[]>();

    public Dictionary<ulong, COR_TYPEID> ObjectTypeIds { get; } = new Dictionary<ulong, COR_TYPEID>();

    public Dictionary<COR_TYPEID, ICorDebugType> TypesById { get; } = new Dictionary<COR_TYPEID, ICorDebugType>();

    public Dictionary<COR_TYPEID, COR_TYPE_LAYOUT> TypeLayouts { get; } = new Dictionary<COR_TYPEID, COR_TYPE_LAYOUT>();

    public Dictionary<COR_TYPEID, COR_ARRAY_LAYOUT> ArrayLayouts { get; } = new Dictionary<COR_TYPEID, COR_ARRAY_LAYOUT>();

    public Dictionary<COR_TYPEID, COR_FIELD[]> TypeFields { get; } = new Dictionary<COR_TYPEID, COR_FIELD[]>();

    /// <summary>
    /// The native CONTEXT bytes of each thread by id, managed or native.
    /// </summary>
    public Dictionary<int, byte[]> ThreadContexts { get; } = new Dictionary<int, byte[]>();

    public bool IsWow64 { get; set; }

    public ICorDebugUnmanagedCallback UnmanagedHandler { get; private set; }

    public ICorDebugManagedCallback ManagedHandler { get; private set; }

    /// <summary>
    /// The feed of a step complete: the process stops and the stepper goes idle, and the handler the
    /// session registered hears of it. The test moves the thread's frames first.
    /// </summary>
    public void RaiseStepComplete(CorDebugThread thread, CorDebugStepper stepper, CorDebugStepReason reason)
    {
      IsRunning = false;
      stepper.Deactivate();
      ManagedHandler.StepComplete(thread, stepper, reason);
    }

    public int SetManagedHandler(ICorDebugManagedCallback callback)
    {
      ManagedHandler = callback;
      return S_OK;
    }

    /// <summary>
    /// Delivers a native debug event to the unmanaged handler, as Windows does in mixed mode; an
    /// in-band event stops the process first.
    /// </summary>
    public void RaiseDebugEvent(DEBUG_EVENT debugEvent, bool outOfBand)
    {
      if (!outOfBand)
        IsRunning = false;
      UnmanagedHandler.DebugEvent(debugEvent, outOfBand);
    }

    public int Stop(uint timeout)
    {
      IsRunning = false;
      StopCount++;
      return S_OK;
    }

    public int Continue(int isOutOfBand)
    {
      // Any single call sets the process running, whatever StopCount is. In ICorDebug, Stop calls
      // nest, and the process resumes only once Continue has been called for each of them.
      IsRunning = true;
      ContinueCount++;
      LastContinueOutOfBand = isOutOfBand;
      return S_OK;
    }

    bool ICorDebugController.IsRunning()
    {
      return IsRunning;
    }

    public bool HasQueuedCallbacks(ICorDebugThread thread)
    {
      return ThreadsWithQueuedCallbacks.Contains(thread);
    }

    public int GetID(out int processId)
    {
      processId = Id;
      return S_OK;
    }

    public int GetThread(int threadId, out ICorDebugThread thread)
    {
      thread = FindThread(threadId);
      return thread != null ? S_OK : E_INVALIDARG;
    }

    public int EnumerateThreads(out ICorDebugThread[] threads)
    {
      threads = Threads.ToArray<ICorDebugThread>();
      return S_OK;
    }

    /// <summary>
    /// Ends the process: it is no longer running and has no threads.
    /// </summary>
    public int Terminate(uint exitCode)
    {
      // Ends the process at once and sends no ExitProcess to the managed handler. In ICorDebug,
      // Terminate returns before the process has exited, and the exit arrives later through that
      // callback.
      IsRunning = false;
      HasTerminated = true;
      Threads.Clear();
      return S_OK;
    }

    public int GetHelperThreadID(out int threadId)
    {
      threadId = HelperThreadId;
      return S_OK;
    }

    public unsafe int ReadMemory(ulong address, uint size, byte* buffer, UIntPtr* read)
    {
      foreach (var block in Memory)
      {
        if (address < block.Key || address + size > block.Key + (ulong) block.Value.Length)
          continue;
        for (uint i = 0; i < size; i++)
          buffer[i] = block.Value[address - block.Key + i];
        if (read != null)
          *read = new UIntPtr(size);
        return S_OK;
      }

      if (read != null)
        *read = UIntPtr.Zero;
      return E_FAIL;
    }

    public unsafe int WriteMemory(ulong address, uint size, byte* buffer, UIntPtr* written)
    {
      foreach (var block in Memory)
      {
        if (address < block.Key || address + size > block.Key + (ulong) block.Value.Length)
          continue;
        for (uint i = 0; i < size; i++)
          block.Value[address - block.Key + i] = buffer[i];
        if (written != null)
          *written = new UIntPtr(size);
        return S_OK;
      }

      if (written != null)
        *written = UIntPtr.Zero;
      return E_FAIL;
    }

    public int GetThreadContext(int threadId, uint contextSize, byte[] context)
    {
      if (!ThreadContexts.TryGetValue(threadId, out var known))
        return E_INVALIDARG;
      Array.Copy(known, context, Math.Min(Math.Min(contextSize, known.Length), context.Length));
      return S_OK;
    }

    public int SetThreadContext(int threadId, uint contextSize, byte[] context)
    {
      ThreadContexts[threadId] = context.Take((int) contextSize).ToArray();
      return S_OK;
    }

    public bool IsWow64Process()
    {
      return IsWow64;
    }

    public int SetUnmanagedHandler(ICorDebugUnmanagedCallback callback)
    {
      UnmanagedHandler = callback;
      return S_OK;
    }

    public int ClearCurrentException(int threadId)
    {
      ClearedExceptionThreadIds.Add(threadId);
      return S_OK;
    }

    public int IsTransitionStub(ulong address, out int isStub)
    {
      isStub = TransitionStubs.Contains(address) ? 1 : 0;
      return S_OK;
    }

    public bool IsNotRuntimeThread(int threadId)
    {
      return FindThread(threadId) == null;
    }

    public bool TryGetThreadIfExistsAndManaged(int threadId, out ICorDebugThread thread)
    {
      thread = FindThread(threadId);
      return thread != null;
    }

    public int GetTypeID(ulong objectAddress, out COR_TYPEID typeId)
    {
      return Lookup(ObjectTypeIds, objectAddress, out typeId);
    }

    public int GetTypeForTypeID(COR_TYPEID typeId, out ICorDebugType type)
    {
      return Lookup(TypesById, typeId, out type);
    }

    public int GetTypeLayout(COR_TYPEID typeId, out COR_TYPE_LAYOUT layout)
    {
      return Lookup(TypeLayouts, typeId, out layout);
    }

    public int GetArrayLayout(COR_TYPEID typeId, out COR_ARRAY_LAYOUT layout)
    {
      return Lookup(ArrayLayouts, typeId, out layout);
    }

    public int GetTypeFields(COR_TYPEID typeId, uint count, COR_FIELD[] fields, out uint fetched)
    {
      fetched = 0;
      if (!TypeFields.TryGetValue(typeId, out var known))
        return E_INVALIDARG;
      fetched = (uint) Math.Min(Math.Min(count, (uint) known.Length), (uint) fields.Length);
      Array.Copy(known, fields, fetched);
      return S_OK;
    }

    private CorDebugThread FindThread(int threadId)
    {
      return Threads.FirstOrDefault(thread => thread.Id == (uint) threadId);
    }

    private static int Lookup<TKey, TValue>(Dictionary<TKey, TValue> map, TKey key, out TValue value)
    {
      return map.TryGetValue(key, out value) ? S_OK : E_INVALIDARG;
    }
  }
}
