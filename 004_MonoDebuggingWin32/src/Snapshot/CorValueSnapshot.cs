/*
 * A shared placeholder value for snapshot frames: reading its Value always throws a value error
 * saying the snapshot variable is not available.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Resources;

namespace Mono.Debugging.Win32.Snapshot
{
    public class CorValueSnapshot : ICorValue
    {
        public static readonly ICorValue Instance = new CorValueSnapshot();

        public ICorDebugValue Value => throw ValueErrors.ValueError(Strings.SnapshotVariable_NotAvailableMessage);
    }
}
