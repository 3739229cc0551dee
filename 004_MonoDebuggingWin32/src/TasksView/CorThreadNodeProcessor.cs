/*
 * Fits the shared thread node processor of the tasks view to CorDebug threads, passing the frames
 * filterer through unchanged.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Client.TasksView;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

#nullable enable
namespace Mono.Debugging.Win32.TasksView;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorThreadNodeProcessor(FramesFilterer framesFilterer) : ThreadNodeProcessor<ICorThread>(framesFilterer)
{
}
