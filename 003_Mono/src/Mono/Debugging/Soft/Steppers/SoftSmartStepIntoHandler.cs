/*
 * Binds the generic smart step-into handler to the soft debugger's thread, state and context
 * types; all behavior comes from the base class.
 */
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Steppers
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftSmartStepIntoHandler : SmartStepIntoHandler<ThreadMirror, SoftAfterStepState, SoftStepContext>
  {
    public SoftSmartStepIntoHandler(SoftDebuggerSession session, ILogger logger) : base(session, logger)
    {
    }
  }
}
