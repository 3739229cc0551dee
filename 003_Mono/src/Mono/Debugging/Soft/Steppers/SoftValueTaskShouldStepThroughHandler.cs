/*
 * Tells the stepper to step through methods of AsyncValueTaskMethodBuilder, in both its
 * non-generic and generic forms.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Soft.Utils;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Steppers
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class
    SoftValueTaskShouldStepThroughHandler :
      ICustomShouldStepThroughHandler<ThreadMirror, SoftAfterStepState, SoftStepContext>
  {
    public bool ShouldStepThrough(SoftAfterStepState state)
    {
      // The generic builder is matched through its generic type definition name with the `1 arity
      // suffix; a null Method gives false.
      return state.Method?.DeclaringType.FullName ==
             "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder"
             || state.Method?.DeclaringType.GetGenericTypeDefinitionSafe().FullName ==
             "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder`1";
    }
  }
}
