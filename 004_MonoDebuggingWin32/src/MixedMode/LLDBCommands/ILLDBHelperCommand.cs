using System;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// Handles one kind of LLDB request: reads it from the channel, executes it and answers.
  /// </summary>
  public interface ILLDBHelperCommand
  {
    /// <summary>
    /// The DotnetDebuggerRequest struct the command takes.
    /// </summary>
    Type RequestType { get; }

    bool RequiresMainThread { get; }

    object ReadRequest(MemoryMapperManager manager);

    object Execute(object request);

    /// <summary>
    /// Sends LLDB the answer Execute gave.
    /// </summary>
    void SendRequest(object arg, MemoryMapperManager manager);
  }
}
