using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Win32.MixedMode.LLDBCommands;

namespace Mono.Debugging.Win32.MixedMode
{
  /// <summary>
  /// Reads LLDB's requests on a thread of its own until the session ends, and has the command of
  /// each request's kind execute it, on the session's main thread when the command requires it, and
  /// answer. A failing command is logged and gives no answer.
  /// </summary>
  public class LLDBCommandsProcessor
  {
    public LLDBCommandsProcessor(CorDebuggerSession session, IEnumerable<ILLDBHelperCommand> commands, ILogger logger, MemoryMapperManager memoryMapper)
    {
      var commandsByKind = commands.ToDictionary(command => DotnetDebuggerRequest.KindOf(command.RequestType));
      new Thread(() =>
      {
        while (memoryMapper.WaitForRequest(session.Lifetime) is { } kind)
        {
          try
          {
            var command = commandsByKind[kind];
            var request = command.ReadRequest(memoryMapper);
            logger.Trace($"LLDB request {request}");
            var answer = command.RequiresMainThread ? ExecuteOnMainThread(session, command, request) : command.Execute(request);
            command.SendRequest(answer, memoryMapper);
          }
          catch (Exception e)
          {
            logger.Error(e);
          }
        }
        memoryMapper.Dispose();
      }) { Name = "LLDBCommandsProcessor", IsBackground = true }.Start();
    }

    private static object ExecuteOnMainThread(CorDebuggerSession session, ILLDBHelperCommand command, object request)
    {
      object answer = null;
      Exception failure = null;
      using (var done = new ManualResetEventSlim())
      {
        session.QueuedTasks.QueueRuntimeEventToMainThread($"LLDB request {request}", () =>
        {
          try
          {
            answer = command.Execute(request);
          }
          catch (Exception e)
          {
            failure = e;
          }
          done.Set();
        });
        done.Wait();
      }
      return failure == null ? answer : throw failure;
    }
  }
}
