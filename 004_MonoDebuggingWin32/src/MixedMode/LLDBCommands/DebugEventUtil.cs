/*
 * Builds short text for a Win32 debug event: the name of its event code. For exception events it
 * adds the exception address and code in hex, and whether the exception is first chance.
 */
using System;
using JetBrains.Interop.WinApi;
using JetBrains.Util;
using RuntimeDebugEvent = JetBrains.Interop.WinApi.DEBUG_EVENT;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands;

public static class DebugEventUtil
{
    public static string Present(RuntimeDebugEvent @event)
    {
        if (@event.dwDebugEventCode == (int)Constants.DebugEventCode.EXCEPTION_DEBUG_EVENT)
        {
            return $"{Enum.GetName(typeof(Constants.DebugEventCode), Constants.DebugEventCode.EXCEPTION_DEBUG_EVENT)}: {PresentException(@event)}";
        }
        
        return Enum.GetName(typeof(Constants.DebugEventCode), @event.dwDebugEventCode);
    }

    public static unsafe string PresentException(RuntimeDebugEvent @event)
    {
        ulong exceptionAddress = (ulong)@event.u.Exception.ExceptionRecord.ExceptionAddress;
        uint exceptionCode = @event.u.Exception.ExceptionRecord.ExceptionCode;
        // The x8 format pads to at least eight hex digits, so a 64-bit address can print longer.
        return $"ExceptionAddress: 0x{exceptionAddress:x8}, " +
               $"ExceptionCode: 0x{exceptionCode:x8}, " +
               $"IsFirstChance: {@event.u.Exception.dwFirstChance.ToBool()}";
    }
}
