/*
 * Adapter that exposes a debug local variable's name and IL index through IManagedLocalVariable,
 * reading both from the wrapped value on each access.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbLocalVariable : IManagedLocalVariable
  {
    private readonly DebugLocalVariable myLocalVariable;

    public ManagedPdbLocalVariable([NotNull] DebugLocalVariable variable)
    {
      myLocalVariable = variable;
    }

    public string Name => myLocalVariable.Name;
    public int IlIndex => myLocalVariable.IlIndex;
  }
}
