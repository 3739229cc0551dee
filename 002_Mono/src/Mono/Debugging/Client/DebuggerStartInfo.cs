using System.Collections.Generic;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// What to start: the command, its arguments, working directory and the environment variables set
  /// over the debugger's own.
  /// </summary>
  public class DebuggerStartInfo
  {
    public string Command { get; set; }

    public string Arguments { get; set; }

    public string WorkingDirectory { get; set; }

    public Dictionary<string, string> EnvironmentVariables { get; } = new Dictionary<string, string>();

    public bool UseExternalConsole { get; set; }
  }
}
