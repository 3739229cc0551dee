/*
 * Registers the shared synthetic additional values provider for CorDebug sessions, fixing its
 * value type to ICorValue and passing the injected value services, synthetic variable manager and
 * evaluation result holder straight to the base.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Backend.Values;

#nullable enable
namespace Mono.Debugging.Win32.SyntheticVariable;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorSyntheticAdditionalValuesProvider(IValueServicesFacade<ICorValue> valueServicesFacade, SyntheticVariableManager<ICorValue> syntheticVariableManager,
  IEvaluateResultHolder<ICorValue> holder) : SyntheticAdditionalValuesProvider<ICorValue>(valueServicesFacade, syntheticVariableManager, holder)
{
}
