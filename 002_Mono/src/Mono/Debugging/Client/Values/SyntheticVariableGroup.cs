namespace Mono.Debugging.Client.Values
{
  public static class SyntheticVariableGroup
  {
    /// <summary>
    /// The name of the group of a frame's extra values that holds the user's synthetic variables.
    /// </summary>
    public const string SyntheticVariablesGroup = "Synthetic variables";
  }
}
