/*
 * Builds a Soft session through the container and turns its TargetEvent stream into a queue.
 * TargetReady, ThreadStarted and ThreadStopped are dropped, and every other event is added to a
 * blocking collection that Next takes from with a 30 second limit. Breakpoints are placed by
 * finding a trailing line comment in a debuggee source. StepOverPropertiesAndOperators must be set
 * before Run, which copies it into the options. Dispose exits the session before disposing the
 * container.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Autofac;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Soft;

namespace Mono.Debugging.Tests.Soft
{
  /// <summary>
  /// A Soft session made by the container, with the stops it reports queued for the test.
  /// </summary>
  public sealed class SoftSession : IDisposable
  {
    private readonly IContainer myContainer;
    private readonly BlockingCollection<TargetEventArgs> myStops = new BlockingCollection<TargetEventArgs>();

    public SoftSession()
    {
      myContainer = DebuggerSessionContainer.Build(SoftDebuggerType.Instance);
      Session = (SoftDebuggerSession)myContainer.Resolve<IDebuggerSession>();
      Session.TargetEvent += (sender, args) =>
      {
        // These events come at unpredictable times and counts, so queuing them would shift which
        // event each Next returns.
        if (args.Type != TargetEventType.TargetReady && args.Type != TargetEventType.ThreadStarted && args.Type != TargetEventType.ThreadStopped)
          myStops.Add(args);
      };
    }

    public SoftDebuggerSession Session { get; }

    public bool StepOverPropertiesAndOperators { get; set; }

    public void AddBreakpoint(string source, string lineComment, Action<LineBreakpoint> beforeInsert = null)
    {
      // The breakpoint goes on the line that LineOf finds for the comment, at column 1.
      Session.BreakpointsManager.AddBreakpoint(Lifetime.Eternal, new UserDebugPath(FileSystemPath.TryParse(source)),
        LineOf(source, lineComment), 1, true, false, beforeInsert, null);
    }

    public void Run(string program, string arguments = "")
    {
      Session.Run(new DebuggerStartInfo { Command = program, Arguments = arguments },
        new Options { StepOverPropertiesAndOperators = StepOverPropertiesAndOperators });
    }

    /// <summary>
    /// The next stop or exit; the session is stopped after a stop until Continue.
    /// </summary>
    public TargetEventArgs Next()
    {
      // A missing event raises TimeoutException instead of blocking the test forever.
      Assert(myStops.TryTake(out var args, 30000), "no event within 30 s");
      return args;
    }

    public static string SourceOf(string debuggee)
    {
      return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Debuggees", debuggee + ".cs");
    }

    public static int LineOf(string source, string lineComment)
    {
      return File.ReadAllLines(source).ToList().FindIndex(line => line.EndsWith("// " + lineComment)) + 1;
    }

    public void Dispose()
    {
      // Exit comes first so the debuggee is ended before the container disposes the session's
      // services.
      Session.Exit();
      myContainer.Dispose();
    }

    private static void Assert(bool condition, string message)
    {
      if (!condition)
        throw new TimeoutException(message);
    }

    /// <summary>
    /// Fixed answers for every option except StepOverPropertiesAndOperators, which Run copies from
    /// the wrapper.
    /// </summary>
    private class Options : IDebuggerSessionOptions
    {
      public IEvaluationOptions EvaluationOptions => null;

      public bool ProjectAssembliesOnly => false;

      public bool EnableExternalSourceDebug => false;

      public bool StepOverPropertiesAndOperators { get; set; }

      public bool DisableSteppingHandlers => false;
      public bool EnableSingleThreadStepper => false;
    }
  }
}
