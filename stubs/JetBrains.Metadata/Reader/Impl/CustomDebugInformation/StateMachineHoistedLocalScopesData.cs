// Stand-in for JetBrains.Metadata's StateMachineHoistedLocalScopesData: the IL ranges in which the
// hoisted locals of a state machine are in scope.
using System.Collections.Generic;
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public class StateMachineHoistedLocalScopesData
  {
    public StateMachineHoistedLocalScopesData([NotNull] IReadOnlyList<(int StartOffset, int EndOffset)> scopes)
    {
      Scopes = scopes;
    }

    /// <summary>
    /// One range a hoisted local, in the order of the state machine's hoisted fields; the end is
    /// exclusive.
    /// </summary>
    [NotNull]
    public IReadOnlyList<(int StartOffset, int EndOffset)> Scopes { get; }
  }
}
