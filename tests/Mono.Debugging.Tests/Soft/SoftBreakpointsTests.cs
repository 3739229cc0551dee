/*
 * Runs debuggees under the soft debugger through SoftSession and checks where breakpoints stop
 * them. The first test puts line breakpoints, found by a trailing line comment in the source,
 * together with a catchpoint. The second test deletes the PDB while the program runs and then
 * binds a breakpoint.
 */
using System.IO;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Tests.Debuggees;
using JetBrains.Lifetimes;
using Xunit;

namespace Mono.Debugging.Tests.Soft
{
  public class SoftBreakpointsTests
  {
    [Fact]
    public void StopsAtLineBreakpointsAndOnCatchpoints()
    {
      var program = Debuggee.Build("Breakpoints");
      var source = SoftSession.SourceOf("Breakpoints");
      using (var softSession = new SoftSession())
      {
        var session = softSession.Session;
        softSession.AddBreakpoint(source, "in Twice");
        // A breakpoint on a line marked "no code". The expected event sequence has no room for it,
        // so it must never stop the program.
        softSession.AddBreakpoint(source, "no code");
        // The catchpoint watches MyException with BreakIfHandledByUserCode off; the test then
        // expects only the unhandled exception, raised in Main.
        session.BreakpointsManager.AddCatchpoint(Lifetime.Eternal, "MyException", false, false,
          catchpoint => catchpoint.BreakIfHandledByUserCode = false, null);
        softSession.Run(program, "throw");

        // The two iterations expect Twice to be hit twice at its marked line, continuing after
        // each hit.
        foreach (var x in new[] { 1, 2 })
        {
          var hit = softSession.Next();
          Assert.Equal(TargetEventType.TargetHitBreakpoint, hit.Type);
          Assert.IsType<LineBreakpoint>(hit.BreakEvent);
          Assert.False(session.IsRunning);
          var location = hit.Thread.CallStack.TopFrame.Properties.SourceLocation;
          Assert.Equal((source, SoftSession.LineOf(source, "in Twice")), (location.FileName, location.Line));
          Assert.Equal("Breakpoints.Twice", location.MethodName);
          session.Continue();
        }

        // The cast throws if the next event does not carry exception details.
        var unhandled = (ExceptionTargetEventArgs)softSession.Next();
        Assert.Equal(TargetEventType.UnhandledException, unhandled.Type);
        Assert.Equal("MyException", unhandled.ExceptionName);
        Assert.Equal("Main", unhandled.Thread.CallStack.TopFrame.Properties.MethodName);
        session.Continue();

        Assert.Equal(TargetEventType.TargetExited, softSession.Next().Type);
      }
    }

    [Fact]
    public void BindsWithTheRuntimesSymbolsWhenThePdbIsGone()
    {
      var program = Debuggee.Build("RuntimeSymbols");
      var source = SoftSession.SourceOf("RuntimeSymbols");
      // The marker file sits beside the exe, and its path is passed to the debuggee as a quoted
      // argument.
      var marker = Path.Combine(Path.GetDirectoryName(program), "go");
      using (var softSession = new SoftSession())
      {
        var output = new System.Threading.ManualResetEventSlim();
        softSession.Session.OutputWriter = (isStderr, text) =>
        {
          if (text.StartsWith("started"))
            output.Set();
        };
        softSession.Run(program, "\"" + marker + "\"");
        // Waiting for the debuggee to print "started" makes sure it is running before its PDB is
        // deleted.
        Assert.True(output.Wait(30000));
        File.Delete(Path.ChangeExtension(program, ".pdb"));
        // The breakpoint is added only after the PDB is gone, so it can bind only without that
        // file. Writing the marker afterwards lets the debuggee go on to the marked line in Later.
        softSession.AddBreakpoint(source, "in Later");
        File.WriteAllText(marker, "");

        var hit = softSession.Next();
        Assert.Equal(TargetEventType.TargetHitBreakpoint, hit.Type);
        var location = hit.Thread.CallStack.TopFrame.Properties.SourceLocation;
        Assert.Equal((source, SoftSession.LineOf(source, "in Later")), (location.FileName, location.Line));
        softSession.Session.Continue();
        Assert.Equal(TargetEventType.TargetExited, softSession.Next().Type);
      }
    }
  }
}
