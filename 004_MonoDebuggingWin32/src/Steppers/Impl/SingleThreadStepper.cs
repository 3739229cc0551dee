/*
 * Keeps stepping on the thread that started the step when the single-thread stepping option is on.
 * Before any step into, over or out, it records the stepping thread's id. When a step completes on
 * another thread, the stop is turned into continued execution. The recorded thread breaks
 * normally, and so does every thread when the option is off.
 */
using Debugger.Common;
using JetBrains.Diagnostics;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    [DebuggerSessionComponent(typeof(CorDebuggerType))]
    public class SingleThreadStepper : IStepListener<ICorThread, CorStepContext>,
                                       IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
    {
        private static readonly JetBrains.Util.ILogger ourLog = Logger.GetLogger<SingleThreadStepper>();

        private readonly CorDebuggerSession mySession;

        /// <summary>
        /// Zero until the first step. Smart step into and debugger breaks leave it unchanged, so it
        /// keeps the thread of the last plain step.
        /// </summary>
        private long myThreadId;

        public SingleThreadStepper(CorDebuggerSession session)
        {
            mySession = session;
        }

        public void BeforeStepInto(CorStepContext stepContext)
        {
            BeforeStep(stepContext.ThreadId);
        }

        public void BeforeStepOut(CorStepContext stepContext)
        {
            BeforeStep(stepContext.ThreadId);
        }

        public void BeforeStepOver(CorStepContext stepContext)
        {
            BeforeStep(stepContext.ThreadId);
        }

        public void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
        {
        }

        public void OnDebuggerBreak()
        {
        }

        private void BeforeStep(long threadId)
        {
            ourLog.WhenTrace()?.Log("BeforeStep");
            myThreadId = threadId;
        }

        public int Priority => 5000;
        
        /// <summary>
        /// Example: with the option on, a step started on thread 7 that completes on thread 9
        /// returns ContinueExecution; completing on thread 7 returns ContinueBreaking.
        /// </summary>
        public StepHandleResult TryStepComplete(CorAfterStepState state, ThreadSteppingState initialSteppingState)
        {
            var isEnabled = mySession.Options.EnableSingleThreadStepper;
            if (!isEnabled || state.GetThreadId() == myThreadId)
            {
                ourLog.WhenTrace()?.Log($"{nameof(TryStepComplete)} isEnabled: {isEnabled} {nameof(StepHandleResult.ContinueBreaking)}");
                return StepHandleResult.ContinueBreaking;
            }

            ourLog.WhenTrace()?.Log($"{nameof(TryStepComplete)} isEnabled: {isEnabled} {nameof(StepHandleResult.ContinueExecution)}");
            return StepHandleResult.ContinueExecution;
        }
    }
}
