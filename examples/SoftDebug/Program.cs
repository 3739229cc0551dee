using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Soft;

namespace SoftDebug
{
  /// <summary>
  /// Debugs a program on the Mono runtime and reports what happens to it; given a breakpoint, stops
  /// there and steps over once: mono SoftDebug.exe [--break File.cs:LINE] program.exe [arguments]
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      string breakpoint = null;
      if (args.Length > 1 && args[0] == "--break")
      {
        breakpoint = args[1];
        args = args.Skip(2).ToArray();
      }
      if (args.Length == 0)
      {
        Console.Error.WriteLine("usage: mono SoftDebug.exe [--break File.cs:LINE] program.exe [arguments]");
        return 2;
      }

      var exited = new ManualResetEventSlim();
      using (var container = DebuggerSessionContainer.Build(SoftDebuggerType.Instance))
      {
        var session = (SoftDebuggerSession)container.Resolve<IDebuggerSession>();
        session.OutputWriter = (isStderr, text) => Console.Write((isStderr ? "[stderr] " : "[stdout] ") + text);
        session.TargetEvent += (sender, e) =>
        {
          Console.WriteLine("[event] " + e.Type + (e.Thread == null ? "" : " on thread " + e.Thread.Id));
          if (e.Type == TargetEventType.TargetHitBreakpoint || e.Type == TargetEventType.TargetStopped)
          {
            var location = e.Thread.CallStack.TopFrame.Properties.SourceLocation;
            var stop = e.Type == TargetEventType.TargetHitBreakpoint ? "break" : "step";
            Console.WriteLine($"[{stop}] {location.FileName}:{location.Line} in {location.MethodName}");
            // Steps over once after the breakpoint, then lets the program run to its end.
            ThreadPool.QueueUserWorkItem(_ =>
            {
              if (e.Type == TargetEventType.TargetHitBreakpoint)
                session.NextLine();
              else
                session.Continue();
            });
          }
          if (e.Type == TargetEventType.TargetExited)
            exited.Set();
        };
        if (breakpoint != null)
        {
          var separator = breakpoint.LastIndexOf(':');
          var file = new UserDebugPath(FileSystemPath.TryParse(Path.GetFullPath(breakpoint.Substring(0, separator))));
          session.BreakpointsManager.AddBreakpoint(Lifetime.Eternal, file, int.Parse(breakpoint.Substring(separator + 1)), 1,
            true, false, null, null);
        }
        session.Run(new DebuggerStartInfo { Command = Path.GetFullPath(args[0]), Arguments = string.Join(" ", args.Skip(1)) }, new Options());
        exited.Wait();
      }
      return 0;
    }

    /// <summary>
    /// The session's options as the example sets them: every step handler on, all code stepped into.
    /// </summary>
    private class Options : IDebuggerSessionOptions
    {
      public IEvaluationOptions EvaluationOptions => null;

      public bool ProjectAssembliesOnly => false;

      public bool EnableExternalSourceDebug => false;

      public bool StepOverPropertiesAndOperators => false;

      public bool DisableSteppingHandlers => false;
      public bool EnableSingleThreadStepper => false;
    }
  }
}
