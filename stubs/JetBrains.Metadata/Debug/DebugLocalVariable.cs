// Replacement for JetBrains.Metadata's DebugLocalVariable: the name of a local variable slot.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Debug
{
  public class DebugLocalVariable
  {
    public DebugLocalVariable([NotNull] string name, int ilIndex)
    {
      Name = name;
      IlIndex = ilIndex;
    }

    [NotNull]
    public string Name { get; }

    public int IlIndex { get; }
  }
}
