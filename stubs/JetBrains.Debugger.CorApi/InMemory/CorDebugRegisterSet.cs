// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugRegisterSet: the native CONTEXT bytes
// it was made with.
using System;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugRegisterSet : CorDebugComObject, ICorDebugRegisterSet
  {
    private readonly byte[] myContext;

    public CorDebugRegisterSet(byte[] context)
    {
      myContext = context;
    }

    public int GetThreadContext(uint contextSize, byte[] context)
    {
      Array.Copy(myContext, context, Math.Min(Math.Min(contextSize, myContext.Length), context.Length));
      return S_OK;
    }
  }
}
