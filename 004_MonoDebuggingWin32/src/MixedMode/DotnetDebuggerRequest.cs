using System;
using JetBrains.Interop.WinApi;
using Mono.Debugging.Win32.ThreadContexts.WOW64;
using Mono.Debugging.Win32.ThreadContexts.X64;

namespace Mono.Debugging.Win32.MixedMode
{
  /// <summary>
  /// The requests LLDB sends to the managed debugger through the channel, each as a plain struct.
  /// On the channel a request goes with its kind, its index in the list of kinds.
  /// </summary>
  public static class DotnetDebuggerRequest
  {
    private static readonly Type[] ourKinds =
    {
      typeof(DebugActiveProcess), typeof(ContinueDebugEvent), typeof(Detach), typeof(GetThreadContext), typeof(Pause),
      typeof(SetThreadState), typeof(SetBreakpoint), typeof(SetThreadContext), typeof(HelpNativeStackWalk)
    };

    public static int KindOf(Type requestType) => Array.IndexOf(ourKinds, requestType);

    /// <summary>
    /// LLDB has attached to the debugged process.
    /// </summary>
    public struct DebugActiveProcess
    {
      public uint ProcessId;
    }

    /// <summary>
    /// LLDB is done with the last debug event it was given.
    /// </summary>
    public struct ContinueDebugEvent
    {
      public uint ThreadId;
      public Constants.DebugContinueStatus ContinueStatus;
    }

    public struct Detach
    {
    }

    public struct GetThreadContext
    {
      public ulong ThreadId;
    }

    /// <summary>
    /// LLDB asks to stop the process and be told where.
    /// </summary>
    public struct Pause
    {
    }

    /// <summary>
    /// The state a thread is to have when the process goes on; LLDB sends one per thread it
    /// wants kept running or suspended, before continuing.
    /// </summary>
    public struct SetThreadState
    {
      public ulong ThreadId;
      public bool Suspended;
    }

    public struct SetBreakpoint
    {
      public ulong Address;

      /// <summary>
      /// True to set the breakpoint, false to remove it.
      /// </summary>
      public bool Set;
    }

    /// <summary>
    /// Context64 is read for a 64-bit process, ContextWOW64 for a 32-bit one.
    /// </summary>
    public struct SetThreadContext
    {
      public uint ThreadId;
      public Context64 Context64;
      public ContextWOW64 ContextWOW64;
    }

    /// <summary>
    /// Asks where the managed frame at Ip of the thread returns to.
    /// </summary>
    public struct HelpNativeStackWalk
    {
      public uint ThreadId;
      public ulong Ip;
    }
  }
}
