namespace Mono.Debugging.Client
{
  /// <summary>
  /// Factories the client calls to get a connection dialog, one of them given the start info.
  /// </summary>
  public delegate IConnectionDialog ConnectionDialogCreator();

  public delegate IConnectionDialog ConnectionDialogCreatorExtended(DebuggerStartInfo dsi);
}
