using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Soft;

namespace SoftDebug
{
  /// <summary>
  /// Debugs a program on the Mono runtime and reports what happens to it:
  /// mono SoftDebug.exe program.exe [arguments]
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length == 0)
      {
        Console.Error.WriteLine("usage: mono SoftDebug.exe program.exe [arguments]");
        return 2;
      }

      var exited = new ManualResetEventSlim();
      using (var container = DebuggerSessionContainer.Build(SoftDebuggerType.Instance))
      {
        var session = container.Resolve<IDebuggerSession>();
        session.OutputWriter = (isStderr, text) => Console.Write((isStderr ? "[stderr] " : "[stdout] ") + text);
        session.TargetEvent += (sender, e) =>
        {
          Console.WriteLine("[event] " + e.Type + (e.Thread == null ? "" : " on thread " + e.Thread.Id));
          if (e.Type == TargetEventType.TargetExited)
            exited.Set();
        };
        session.Run(new DebuggerStartInfo { Command = Path.GetFullPath(args[0]), Arguments = string.Join(" ", args.Skip(1)) }, null);
        exited.Wait();
      }
      return 0;
    }
  }
}
