/*
 * Break event type that adds no members to BreakEvent.
 */
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Win32.MixedMode;

public class NativeStopBreakEvent: BreakEvent
{
}
