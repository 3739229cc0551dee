// Stand-in for JetBrains.Metadata's StateMachineHoistedLocalScopesData: the IL ranges in which the
// hoisted locals of a state machine are in scope.
namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public class StateMachineHoistedLocalScopesData
  {
  }
}
