/*
 * Builds the CorDebug stack frames processor manager from the injected processors for CorDebug
 * values, threads and frames, such as the task and async processors beside it, and hands the
 * sequence to the shared base.
 */
using System.Collections.Generic;
using Mono.Debugging.Async.Graph.Fillers.Frames;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

#nullable enable
namespace Mono.Debugging.Win32.TasksView.FramesProcessing;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorStackFramesProcessorManager(
  IEnumerable<IStackFramesProcessor<ICorValue, ICorThread, ICorFrame>> framesProcessors)
  : StackFramesProcessorManager<ICorValue, ICorThread, ICorFrame>(framesProcessors)
{
}
