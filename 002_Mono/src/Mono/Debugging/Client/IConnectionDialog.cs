namespace Mono.Debugging.Client
{
  /// <summary>
  /// The dialog a host shows while the debugger waits for a program to connect.
  /// </summary>
  public interface IConnectionDialog
  {
  }

  /// <summary>
  /// Factories the client calls to get a connection dialog, one of them given the start info.
  /// </summary>
  public delegate IConnectionDialog ConnectionDialogCreator();

  public delegate IConnectionDialog ConnectionDialogCreatorExtended(DebuggerStartInfo dsi);
}
