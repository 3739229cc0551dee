/*
 * Feeds the shared tasks view with the task objects found on the debuggee heap by the injected
 * heap view; the view counts as supported exactly when that heap view is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Async;
using Mono.Debugging.Async.Graph;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.Client.TasksView;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

#nullable enable
namespace Mono.Debugging.Win32.TasksView;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorTasksView(
  [NotNull] IHeapView heapView,
  [NotNull] TasksViewGraphBuilder tasksViewGraphBuilder,
  [NotNull] AsyncGraphCreator<ICorValue, ICorThread, ICorFrame> asyncGraphCreator)
  : TasksView<ICorValue>(tasksViewGraphBuilder, asyncGraphCreator)
{
  
  private readonly IHeapView myTasksHeapView = heapView;


  public override bool IsSupported => myTasksHeapView.IsSupported;

  protected override IReadOnlyCollection<TaskDecorator<ICorValue>> GetAllTasks(
    IValueFetchOptions options,
    CancellationToken token)
  {
    // Looks up instances of System.Threading.Tasks.Task and its descendants, converts the
    // references to CorDebug references, and wraps each as a task decorator with the given fetch
    // options. The result is copied into an array so the heap query is not repeated on later
    // enumeration.
    return myTasksHeapView.GetReferencesForInstancesAndDescendantsOf("System.Threading.Tasks.Task", token: token).ToCorRefs().Select(reference => reference.AsTask(options)).ToArray();
  }
}
