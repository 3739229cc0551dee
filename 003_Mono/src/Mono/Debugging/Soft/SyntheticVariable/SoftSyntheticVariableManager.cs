/*
 * Manages synthetic debugger variables for the soft debugger and pins their runtime values in
 * storage keyed by frame and name. UpdateWithPinning stores the value and then updates the base
 * entry. ReleaseAllSynthetics stops the session, removes all stored values through the top frame,
 * and continues. Evaluation exceptions never yield a synthetic here.
 */
using System.Collections.Generic;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.RuntimeHandlesManager;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.SyntheticVariable
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftSyntheticVariableManager : SyntheticVariableManager<Value>
  {
    private readonly IRuntimeValuesStorage<Mono.Debugger.Soft.Value> myStorage;
    private readonly SoftDebuggerSession mySoftDebuggerSession;

    public virtual void UpdateWithPinning(
      string name,
      IStackFrame frame,
      Value created,
      IMetadataType metadataClassType,
      IValueFetchOptions options)
    {
      // An unknown name throws before anything is stored, so only existing synthetics get pinned
      // values.
      if(!SyntheticsMap.ContainsKey(name))
        throw new KeyNotFoundException("Synthetic with name \"" + name + "\" doesn't exist");
      myStorage.TryAddById(frame, created, name);
      base.Update(name, created, metadataClassType, options);
    }

    public void ReleaseAllSynthetics()
    {
      // With empty storage it returns at once and never stops or continues the session.
      if(myStorage.IsEmpty())
        return;
      // The session must be running, since it is stopped and then continued here. With no active
      // thread or top frame, nothing is removed but the session is still stopped and continued.
      Assertion.Require(mySoftDebuggerSession.IsRunning, "mySoftDebuggerSession.IsRunning");
      mySoftDebuggerSession.StopSession();
      var topFrame = mySoftDebuggerSession.ActiveThread?.CallStack.TopFrame;
      if (topFrame != null)
        myStorage.RemoveAll(topFrame);
      mySoftDebuggerSession.Continue();
    }

    public SoftSyntheticVariableManager(IRuntimeValuesStorage<Value> storage, SoftDebuggerSession softDebuggerSession, IValueRoleFactory<Value> valueRoleFactory, IEvaluateResultHolder<Value> holder)
      : base(valueRoleFactory, holder)
    {
      myStorage = storage;
      mySoftDebuggerSession = softDebuggerSession;
    }

    protected override bool TryGetSyntheticFromEvalException(
      EvaluatorExceptionThrownException<Value> evalException,
      out IImmediateSyntheticVariable<Value> result)
    {
      // Always reports no synthetic.
      result = null;
      return false;
    }
  }
}
