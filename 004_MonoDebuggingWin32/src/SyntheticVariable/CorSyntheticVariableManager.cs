/*
 * Supplies the CorDebug flavour of the synthetic variable manager. Its one override turns an
 * exception thrown during expression evaluation into a synthetic variable reference, and the
 * session is kept only to resolve the exception's type metadata.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Evaluation;

#nullable enable
namespace Mono.Debugging.Win32.SyntheticVariable;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorSyntheticVariableManager : SyntheticVariableManager<ICorValue>
{
  private readonly CorDebuggerSession mySession;

  public CorSyntheticVariableManager(IValueRoleFactory<ICorValue> valueRoleFactory,
    IEvaluateResultHolder<ICorValue> evaluationResultHolder, CorDebuggerSession session)
    : base(valueRoleFactory, evaluationResultHolder)
  {
    mySession = session;
  }

  protected override bool TryGetSyntheticFromEvalException(
    EvaluatorExceptionThrownException<ICorValue> evalException,
    out IImmediateSyntheticVariable<ICorValue>? result)
  {
    // Always succeeds: the thrown exception value is stored under ResultKey, typed by metadata
    // resolved from its exact runtime type.
    result = new SyntheticVariableReference<ICorValue>(
      evalException.Exception, 
      ResultKey, 
      ValueRoleFactory, 
      CorMetadataUtil.GetMetadataType(evalException.Exception.Value.GetExactType(), mySession));
    return true;
  }
}
