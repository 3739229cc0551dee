/*
 * Debugs the WaitForFile debuggee through a session resolved from the container. The first test
 * checks output forwarding, Stop, threads and the call stack, then Continue through to exit and
 * the order of events. The second test checks that Exit ends a program whose marker file never
 * appears. Output and events come in on other threads, so both are guarded by locks, and Output
 * reads under the same lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Soft;
using Mono.Debugging.Tests.Debuggees;
using Xunit;

namespace Mono.Debugging.Tests.Soft
{
  public class SoftDebuggerSessionTests
  {
    [Fact]
    public void DebugsAProgramFromStartToExit()
    {
      var program = Debuggee.Build("WaitForFile");
      var marker = Path.Combine(Path.GetDirectoryName(program), "go");
      var events = new List<TargetEventType>();
      var output = new StringBuilder();
      var interrupted = new ManualResetEventSlim();
      var exited = new ManualResetEventSlim();
      using (var container = DebuggerSessionContainer.Build(SoftDebuggerType.Instance))
      {
        var session = container.Resolve<IDebuggerSession>();
        // The prefixes tell stdout from stderr, so the assertions can find "err: worker" and a
        // final "out: done".
        session.OutputWriter = (isStderr, text) =>
        {
          lock (output)
            output.Append(isStderr ? "err: " : "out: ").Append(text);
        };
        session.TargetEvent += (sender, args) =>
        {
          lock (events)
            events.Add(args.Type);
          if (args.Type == TargetEventType.TargetInterrupted)
            interrupted.Set();
          if (args.Type == TargetEventType.TargetExited)
            exited.Set();
        };

        // The marker path is quoted so a temp path with spaces stays one argument.
        session.Run(new DebuggerStartInfo { Command = program, Arguments = "first \"" + marker + "\"" }, null);
        // SpinUntil polls for the debuggee echoing "started first" for up to 20 seconds before
        // asking it to stop.
        Assert.True(SpinWait.SpinUntil(() => Output(output).Contains("out: started first"), 20000));
        session.Stop();

        // Stop is reported as TargetInterrupted, after which the session is no longer running.
        Assert.True(interrupted.Wait(10000));
        Assert.False(session.IsRunning);
        Assert.Contains(session.GetThreads(), t => t.Id == session.ActiveThread.Id);
        // The cast reaches the soft debugger's own frame to read the method name.
        Assert.Contains(session.ActiveThread.CallStack.Frames, f => ((IStackFrame<StackFrame>)f).Frame.Method.Name == "Main");

        // The marker is written before Continue; the test then expects the program to reach "done"
        // and exit.
        File.WriteAllText(marker, "");
        session.Continue();

        Assert.True(exited.Wait(20000));
        Assert.True(session.HasExited);
        // Only the first and last events are fixed, since the number of thread events in between
        // can vary.
        Assert.Equal(TargetEventType.TargetReady, events.First());
        Assert.Equal(TargetEventType.TargetExited, events.Last());
        Assert.Contains(TargetEventType.ThreadStarted, events);
        Assert.Contains("err: worker", Output(output));
        Assert.EndsWith("out: done\n", Output(output));
      }
    }

    [Fact]
    public void ExitEndsARunningProgram()
    {
      var program = Debuggee.Build("WaitForFile");
      var exited = new ManualResetEventSlim();
      using (var container = DebuggerSessionContainer.Build(SoftDebuggerType.Instance))
      {
        var session = container.Resolve<IDebuggerSession>();
        session.TargetEvent += (sender, args) =>
        {
          if (args.Type == TargetEventType.TargetExited)
            exited.Set();
        };
        // "never-created" names a marker that nothing writes, so only Exit can end the program.
        session.Run(new DebuggerStartInfo { Command = program, Arguments = "x never-created" }, null);

        session.Exit();

        Assert.True(exited.Wait(20000));
        Assert.True(session.HasExited);
      }
    }

    private static string Output(StringBuilder output)
    {
      lock (output)
        return output.ToString();
    }
  }
}
