/*
 * Extra stepper that handles only step-out. When the thread's call stack has one frame or none,
 * there is no caller to return to. It then deactivates stepping for the thread and continues
 * execution. Step-into and step-over always return false.
 */
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Soft.Threads;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Steppers
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftStepOutHandler : IAdditionalStepper<ThreadMirror, SoftStepContext>
  {
    [Injected]
    public SoftThreadsManager ThreadsManager { get; protected internal set; }
    [Injected]
    public SoftStepper Stepper { get; protected internal set; }
    private static readonly ILogger ourLogger = JetBrains.Util.Logging.Logger.GetLogger<SoftStepOutHandler>();

    public int Priority => 0;

    public bool TryStepInto(SoftStepContext stepContext) => false;
    public bool TryStepOver(SoftStepContext stepContext) => false;

    public bool TryStepOut(SoftStepContext stepContext)
    {
      ourLogger.WhenTrace()?.Log("Trying to handle step out with SoftStepOutHandler");
      var thread = ThreadsManager.GetThread(stepContext.Thread);
      // Returning false leaves the step-out to the normal path; true means it was handled here by
      // continuing.
      if (thread.CallStack.FrameCount <= 1)
      {
        ourLogger.WhenTrace()?.Log($"Trying to step out, but current thread ({thread.Id}) has only {thread.CallStack.FrameCount} frames, continue instead");
        // The thread's stepping is deactivated first, then execution continues through the threads
        // manager.
        Stepper.Deactivate(thread.Thread);
        ThreadsManager.ContinueWithTimeStamp();
        return true;
      }

      return false;
    }
  }
}
