/*
 * Starts the Stepping debuggee stopped at a breakpoint on a commented line. It then drives
 * NextLine, StepLine, StepOut and SmartStepLine, and each step is checked by taking the next
 * queued stop and comparing its method and line. The theory shows that with
 * StepOverPropertiesAndOperators set, stepping into a property getter stays in Main, and without
 * it the step enters get_Answer. The smart-step tests build a route of two calls and aim it at
 * Second, and one of them shows a breakpoint in First ending the step early.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Soft;
using Mono.Debugging.Tests.Debuggees;
using Xunit;

namespace Mono.Debugging.Tests.Soft
{
  public class SoftSteppingTests
  {
    private static readonly string ourSource = SoftSession.SourceOf("Stepping");

    [Theory]
    [InlineData(true, "Stepping.Main")]
    [InlineData(false, "Stepping.get_Answer")]
    public void StepsOverIntoAndOut(bool stepOverProperties, string afterStepIntoGetter)
    {
      using (var softSession = Start("start", stepOverProperties))
      {
        var session = softSession.Session;
        // A breakpoint that doesn't stop the program doesn't end a step over it either.
        softSession.AddBreakpoint(ourSource, "in Add", breakpoint => breakpoint.Enabled = false);
        // Stepping over the call on the "start" line must not stop at the disabled breakpoint in
        // Add.
        session.NextLine();
        AssertStep(softSession, "Stepping.Main", "second call");
        session.StepLine();
        // The first line of Add is its opening brace.
        AssertStep(softSession, "Stepping.Add", SoftSession.LineOf(ourSource, "in Add") - 1);
        // Leaving Add lands back on the "second call" line, because that line's work is not
        // finished yet.
        session.StepOut();
        AssertStep(softSession, "Stepping.Main", "second call");
        session.NextLine();
        AssertStep(softSession, "Stepping.Main", "get");
        session.StepLine();
        // The InlineData pairs give the method reached: Stepping.Main when getters are stepped
        // over, Stepping.get_Answer otherwise.
        Assert.Equal(afterStepIntoGetter, NextStop(softSession).MethodName);
      }
    }

    [Fact]
    public void SmartStepIntoStopsInTheChosenCall()
    {
      using (var softSession = Start("two calls", false))
      {
        var session = softSession.Session;
        SmartStepIntoSecond(session);

        AssertStep(softSession, "Stepping.Second", SoftSession.LineOf(ourSource, "in Second") - 1);
      }
    }

    [Fact]
    public void ABreakpointEndsASmartStepInto()
    {
      using (var softSession = Start("two calls", false))
      {
        var session = softSession.Session;
        softSession.AddBreakpoint(ourSource, "in First");
        SmartStepIntoSecond(session);
        // The breakpoint in First, the first call in the route, is hit before the step reaches
        // Second; StepOut from there returns to Main.
        Assert.Equal(TargetEventType.TargetHitBreakpoint, softSession.Next().Type);
        session.StepOut();

        Assert.Equal("Stepping.Main", NextStop(softSession).MethodName);
      }
    }

    private static void SmartStepIntoSecond(SoftDebuggerSession session)
    {
      // The cast reaches the soft debugger's frame, which exposes the method, its declaring type
      // and IL locations.
      var frame = ((Backend.CallStacks.IStackFrame<Mono.Debugger.Soft.StackFrame>)session.ActiveThread.CallStack.TopFrame).Frame;
      var methods = frame.Method.DeclaringType.GetMethods();
      // The route lists First then Second, each by metadata token and name, in call order.
      var route = new List<SmartStepIntoElement>(new[] { "First", "Second" }.Select(name => methods.Single(m => m.Name == name))
        .Select(method => new SmartStepIntoElement((uint)method.MetadataToken, method.Name, -1)));
      // lineEnd is the IL offset of the first location after the current line, which marks where
      // this line's code ends. First throws if the current line is the method's last.
      var lineEnd = frame.Method.Locations.First(location => location.LineNumber > frame.LineNumber).ILOffset;

      session.SmartStepLine(new SmartStepIntoInfo(0, 1, route, (uint)frame.Method.MetadataToken, "Main", (uint)lineEnd));
    }

    private static SoftSession Start(string lineComment, bool stepOverProperties)
    {
      var softSession = new SoftSession { StepOverPropertiesAndOperators = stepOverProperties };
      // The breakpoint is added before Run so it is in place when the program starts, and waiting
      // for the hit leaves the session stopped there.
      softSession.AddBreakpoint(ourSource, lineComment);
      softSession.Run(Debuggee.Build("Stepping"));
      Assert.Equal(TargetEventType.TargetHitBreakpoint, softSession.Next().Type);
      return softSession;
    }

    private static void AssertStep(SoftSession softSession, string method, string lineComment)
    {
      AssertStep(softSession, method, SoftSession.LineOf(ourSource, lineComment));
    }

    /// <summary>
    /// NextStop also fails unless the event is TargetStopped, so a breakpoint hit or an exit here
    /// fails the step check.
    /// </summary>
    private static void AssertStep(SoftSession softSession, string method, int line)
    {
      var location = NextStop(softSession);
      Assert.Equal((method, line), (location.MethodName, location.Line));
    }

    private static SourceLocation NextStop(SoftSession softSession)
    {
      var stop = softSession.Next();
      Assert.Equal(TargetEventType.TargetStopped, stop.Type);
      return stop.Thread.CallStack.TopFrame.Properties.SourceLocation;
    }
  }
}
