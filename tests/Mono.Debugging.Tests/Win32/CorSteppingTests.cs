/*
 * Tests stepping in a Cor session over an in-memory process whose single thread runs methods of
 * the compiled CorStepping debuggee. Functions are built from the real executable's metadata and
 * IL bytes, so the session's symbols and IL analysis see real code. Each test sets the frame's IL
 * offset, asks the session to step, then pushes or pops frames and raises step-complete with a
 * reason as the runtime would, and checks the stepper the session creates next and the target
 * events it raises. The cases cover line stepping, returns from library calls, smart step into,
 * hidden code and moving the instruction pointer back, plus CorDebugUtil's message and method
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using Autofac;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.InMemory;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Tests.Debuggees;
using Mono.Debugging.Win32;
using Xunit;

namespace Mono.Debugging.Tests.Win32
{
  public class CorSteppingTests
  {
    /// <summary>
    /// Everything is off except the single-thread stepper, and evaluation options are null.
    /// </summary>
    private class SessionOptions : IDebuggerSessionOptions
    {
      public IEvaluationOptions EvaluationOptions => null;
      public bool ProjectAssembliesOnly => false;
      public bool EnableExternalSourceDebug => false;
      public bool StepOverPropertiesAndOperators => false;
      public bool DisableSteppingHandlers => false;
      public bool EnableSingleThreadStepper => true;
    }

    /// <summary>
    /// A function of the module for a method of the compiled file, with its token and IL bytes.
    /// </summary>
    private static CorDebugFunction Function(CorDebugModule module, string typeName, string methodName)
    {
      using (var pe = new PEReader(File.OpenRead(module.Name)))
      {
        var reader = pe.GetMetadataReader();
        // Single fails unless exactly one method has this name in a type of this name; type names
        // are compared without namespace.
        var handle = reader.MethodDefinitions.Single(h =>
        {
          var method = reader.GetMethodDefinition(h);
          return reader.GetString(method.Name) == methodName && reader.GetString(reader.GetTypeDefinition(method.GetDeclaringType()).Name) == typeName;
        });
        var body = pe.GetMethodBody(reader.GetMethodDefinition(handle).RelativeVirtualAddress);
        // The IL bytes travel with the function so the session can read the method body.
        return new CorDebugFunction(module, (uint)MetadataTokens.GetToken(handle)) { ILCode = body.GetILBytes() };
      }
    }

    /// <summary>
    /// A process whose thread runs the debuggee's method, at IL offset 0.
    /// </summary>
    private static (CorDebugProcess, CorDebugThread, CorDebugModule, CorDebugILFrame) Process(string methodName)
    {
      var process = new CorDebugProcess { Id = 1 };
      var thread = new CorDebugThread(process, 3);
      // Debuggee.Build returns the executable path, which becomes the module name that Function
      // opens.
      var module = new CorDebugModule(Debuggee.Build("CorStepping"));
      var frame = new CorDebugILFrame(Function(module, "CorStepping", methodName), 0);
      thread.Frames.Add(frame);
      return (process, thread, module, frame);
    }

    /// <summary>
    /// The container's session, run and stopped, with the target events it raises from then on.
    /// </summary>
    private static CorDebuggerSession Stopped(IContainer container, List<TargetEventArgs> events)
    {
      // Run and Stop happen before subscribing, so the list holds only events raised by the steps
      // that follow.
      var session = container.Resolve<CorDebuggerSession>();
      session.Run(new DebuggerStartInfo(), new SessionOptions());
      session.Stop();
      session.TargetEvent += (sender, args) => events.Add(args);
      return session;
    }

    /// <summary>
    /// The frame method's sequence points, read through the module's symbols as the session loaded
    /// them.
    /// </summary>
    private static IManagedSequencePoint[] Points(CorDebuggerSession session, CorDebugModule module, CorDebugFrame frame) =>
      session.AppDomainsManager.GetOrCreateModuleInfo(module).Symbols.GetMethod(frame.Function.GetToken(), global::Debugger.Common.SymbolsSourceType.SequencePoints, false).SequencePoints;

    [Fact]
    public void StepLineSendsTheLinesRangeAndStopsOnTheNextLine()
    {
      var (process, thread, module, frame) = Process("Main");
      var events = new List<TargetEventArgs>();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = Stopped(container, events);
        var points = Points(session, module, frame).Where(p => !p.IsHidden).ToArray();
        var line19 = points.Single(p => p.StartLine == 19);
        var line20 = points.Single(p => p.StartLine == 20);
        frame.ILOffset = (uint)line19.Offset;

        session.StepLine();
        var stepper = thread.Steppers.Single();
        Assert.True(stepper.StepIn);
        Assert.Equal((uint)line19.Offset, stepper.Ranges.Single().startOffset);
        Assert.Equal((uint)line20.Offset, stepper.Ranges.Single().endOffset);
        Assert.True(process.IsRunning);

        frame.ILOffset = (uint)line20.Offset;
        process.RaiseStepComplete(thread, stepper, CorDebugStepReason.STEP_NORMAL);
        var stop = Assert.IsType<StepCompletedTargetEventArgs>(events.Last());
        Assert.Equal(TargetEventType.TargetStopped, stop.Type);
        Assert.Equal(3, stop.Thread.Id);
        Assert.Equal((20, "CorStepping.Main"), (stop.Thread.CallStack.TopFrame.Properties.SourceLocation.Line,
          stop.Thread.CallStack.TopFrame.Properties.SourceLocation.MethodName));
        Assert.False(process.IsRunning);
      }
    }

    [Fact]
    public void AStepIntoThatReturnsFromATupleMethodGoesOnToTheNextLineWithItsLog()
    {
      var (process, thread, module, frame) = Process("Pair");
      var events = new List<TargetEventArgs>();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = Stopped(container, events);
        // Logging is on so the stop event's StepLog names the handler that finished the step.
        session.Stepper.SetStepLoggingEnabled(true);
        var points = Points(session, module, frame);
        var line42 = points.Single(p => p.StartLine == 42);
        frame.ILOffset = (uint)points.Single(p => p.StartLine == 41).Offset;
        session.StepLine();

        // A corlib frame pushed on top acts as a step into ValueTuple's ToString.
        var corlib = new CorDebugModule(typeof(object).Assembly.Location);
        thread.Frames.Insert(0, new CorDebugILFrame(Function(corlib, "ValueTuple`2", "ToString"), 0));
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_CALL);
        thread.Frames.RemoveAt(0);
        frame.ILOffset = (uint)line42.Offset - 1;
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_RETURN);
        Assert.Empty(events);
        Assert.False(thread.Steppers.Last().IsStepOut);
        Assert.True(thread.Steppers.Last().StepIn);
        Assert.Equal((uint)line42.Offset, thread.Steppers.Last().Ranges.Single().endOffset);

        frame.ILOffset = (uint)line42.Offset;
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_NORMAL);
        var stop = Assert.IsType<StepCompletedTargetEventArgs>(events.Single());
        Assert.Equal(42, stop.Thread.CallStack.TopFrame.Properties.SourceLocation.Line);
        Assert.Contains("Step completed is handled by RetryStepIntoStepHandler", stop.StepLog);
      }
    }

    [Fact]
    public void SmartStepIntoListsTheTwoCallsOfTheStatementFromTheIL()
    {
      var (process, thread, module, frame) = Process("Main");
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = Stopped(container, new List<TargetEventArgs>());
        frame.ILOffset = (uint)Points(session, module, frame).Single(p => p.StartLine == 19).Offset;

        var info = session.GetSmartStepIntoInfo();
        Assert.Equal(new[] { "A", "B" }, info.Route.Select(e => e.MethodName));
        Assert.Equal(0, info.CurrentIndex);
        Assert.Equal(frame.Function.GetToken(), info.CalleeMethodToken);

        var corlib = new CorDebugModule(typeof(object).Assembly.Location);
        // With a library frame on top no smart step info is given.
        thread.Frames.Insert(0, new CorDebugILFrame(Function(corlib, "ValueTuple`2", "ToString"), 0));
        Assert.Null(session.GetSmartStepIntoInfo());
      }
    }

    [Fact]
    public void StepCompleteInHiddenCodeStepsAgainAndInATupleMethodStepsOut()
    {
      var (process, thread, module, frame) = Process("Hidden");
      var events = new List<TargetEventArgs>();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = Stopped(container, events);
        var points = Points(session, module, frame);
        frame.ILOffset = (uint)points.Single(p => p.StartLine == 32).Offset;
        session.StepLine();

        // Landing on the hidden point neither stops nor steps out: the process runs on under a new
        // active step-in stepper.
        frame.ILOffset = (uint)points.Single(p => p.IsHidden).Offset;
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_NORMAL);
        Assert.Empty(events);
        Assert.True(process.IsRunning);
        Assert.True(thread.Steppers.Last().IsActive);
        Assert.False(thread.Steppers.Last().IsStepOut);

        var corlib = new CorDebugModule(typeof(object).Assembly.Location);
        // Entering ValueTuple's ToString from hidden code makes the session step out instead of
        // stopping.
        thread.Frames.Insert(0, new CorDebugILFrame(Function(corlib, "ValueTuple`2", "ToString"), 0));
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_CALL);
        Assert.Empty(events);
        Assert.True(thread.Steppers.Last().IsStepOut);
      }
    }

    [Fact]
    public void SmartStepLineToTheSecondCallStopsInTheSecondCallee()
    {
      var (process, thread, module, frame) = Process("Main");
      var events = new List<TargetEventArgs>();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = Stopped(container, events);
        frame.ILOffset = (uint)Points(session, module, frame).Single(p => p.StartLine == 19).Offset;
        var info = session.GetSmartStepIntoInfo();
        // Target index 1 asks to stop in B, the second call of the statement.
        info.TargetIndex = 1;
        session.SmartStepLine(info);

        // The step enters A, which is not the target, so the session steps out of it.
        thread.Frames.Insert(0, new CorDebugILFrame(Function(module, "CorStepping", "A"), 0));
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_CALL);
        Assert.True(thread.Steppers.Last().IsStepOut);

        thread.Frames.RemoveAt(0);
        // Back in Main at B's call offset, the session steps in again without stopping.
        frame.ILOffset = (uint)info.Route[1].Offset;
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_RETURN);
        Assert.True(thread.Steppers.Last().StepIn);
        Assert.Empty(events);

        // Entering B, the target, stops the session.
        thread.Frames.Insert(0, new CorDebugILFrame(Function(module, "CorStepping", "B"), 0));
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_CALL);
        Assert.Equal(TargetEventType.TargetStopped, Assert.IsType<StepCompletedTargetEventArgs>(events.Single()).Type);
        Assert.False(process.IsRunning);
      }
    }

    [Fact]
    public void SmartStepLineToAnEarlierCallMovesTheIPBackUnlessTheRuntimeRefuses()
    {
      var (process, thread, module, frame) = Process("Main");
      var events = new List<TargetEventArgs>();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = Stopped(container, events);
        frame.ILOffset = (uint)Points(session, module, frame).Single(p => p.StartLine == 19).Offset;
        // Five bytes past the second call's offset the frame is after both calls, so CurrentIndex
        // is 2; the target is the earlier call at index 0.
        frame.ILOffset = (uint)session.GetSmartStepIntoInfo().Route[1].Offset + 5;
        var info = session.GetSmartStepIntoInfo();
        Assert.Equal(2, info.CurrentIndex);
        info.TargetIndex = 0;

        // When SetIP refuses with this result, SmartStepLine throws with the matching message and
        // leaves the IL offset where it was.
        frame.SetIPResult = unchecked((int)0x8013130E);
        Assert.Equal("Attempt to SetIP into finally block", Assert.Throws<COMException>(() => session.SmartStepLine(info)).Message);
        Assert.Equal((uint)info.Route[1].Offset + 5, frame.ILOffset);

        // When SetIP succeeds, the IP moves back to the first call's offset and stepping into A
        // stops.
        frame.SetIPResult = 0;
        session.SmartStepLine(info);
        Assert.Equal((uint)info.Route[0].Offset, frame.ILOffset);
        thread.Frames.Insert(0, new CorDebugILFrame(Function(module, "CorStepping", "A"), 0));
        process.RaiseStepComplete(thread, thread.Steppers.Last(), CorDebugStepReason.STEP_CALL);
        Assert.Equal(TargetEventType.TargetStopped, Assert.IsType<StepCompletedTargetEventArgs>(events.Single()).Type);
      }
    }

    [Fact]
    public void CorDebugUtilNamesKnownResultsAndFindsStateMachineMoveNext()
    {
      // Known results map to readable messages; an unknown one gives null here and a generic
      // "Unexpected error" text for SetIP.
      Assert.Equal("Evaluation is not allowed: The thread is in native code",
        new COMException("", unchecked((int)0x80131C25)).TryConvertToEvalException()?.Message);
      Assert.Null(new COMException("", unchecked((int)0x80004005)).TryConvertToEvalException());
      Assert.Equal("Attempt to SetIP into finally block", CorDebugUtil.GetSetIPErrorMessage(unchecked((int)0x8013130E)));
      Assert.StartsWith("Unexpected error", CorDebugUtil.GetSetIPErrorMessage(unchecked((int)0x80004005)));
      // A COMException from the call is swallowed and the given default 5 is returned.
      Assert.Equal(5, CorDebugUtil.CallHandlingComExceptions<int>(() => throw new COMException("x"), "call", 5));

      var (process, _, module, _) = Process("Main");
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = container.Resolve<CorDebuggerSession>();
        // A state machine's MoveNext is recognised as such, while an ordinary method like Main is
        // not.
        Assert.True(Function(module, "<Later>d__3", "MoveNext").IsStateMachineMoveNextMethod(session));
        Assert.False(Function(module, "CorStepping", "Main").IsStateMachineMoveNextMethod(session));
      }
    }
  }
}
