using System.Collections.Generic;
using JetBrains.UI.Interop;
using JetBrains.Util;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// Sets a native breakpoint by writing int3 over the instruction's first byte, and removes it by
  /// writing the byte back. False when the breakpoint is set already or, on removal, isn't set.
  /// </summary>
  public class SetBreakpointLLDBHelperCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.SetBreakpoint, bool>
  {
    private const byte Int3 = 0xCC;

    private readonly CorDebuggerSession mySession;
    private readonly ILogger myLogger;
    private readonly Dictionary<ulong, byte> myOriginalBytes = new Dictionary<ulong, byte>();

    public SetBreakpointLLDBHelperCommand(CorDebuggerSession session, ILogger logger)
    {
      mySession = session;
      myLogger = logger;
    }

    public override unsafe bool Execute(DotnetDebuggerRequest.SetBreakpoint arg)
    {
      lock (myOriginalBytes)
      {
        byte value;
        if (arg.Set)
        {
          if (myOriginalBytes.ContainsKey(arg.Address))
            return false;
          mySession.CorProcess.ReadMemory(arg.Address, 1, &value, null).AssertSucceeded();
          myOriginalBytes[arg.Address] = value;
          value = Int3;
        }
        else if (!myOriginalBytes.TryGetValue(arg.Address, out value) || !myOriginalBytes.Remove(arg.Address))
          return false;

        mySession.CorProcess.WriteMemory(arg.Address, 1, &value, null).AssertSucceeded();
        myLogger.Trace($"Native breakpoint at 0x{arg.Address:x8} is {(arg.Set ? "set" : "removed")}");
        return true;
      }
    }
  }
}
