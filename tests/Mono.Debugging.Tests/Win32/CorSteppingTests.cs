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
using Mono.Debugging.Tests.Debuggees;
using Mono.Debugging.Win32;
using Xunit;

namespace Mono.Debugging.Tests.Win32
{
  public class CorSteppingTests
  {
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
        var handle = reader.MethodDefinitions.Single(h =>
        {
          var method = reader.GetMethodDefinition(h);
          return reader.GetString(method.Name) == methodName && reader.GetString(reader.GetTypeDefinition(method.GetDeclaringType()).Name) == typeName;
        });
        var body = pe.GetMethodBody(reader.GetMethodDefinition(handle).RelativeVirtualAddress);
        return new CorDebugFunction(module, (uint)MetadataTokens.GetToken(handle)) { ILCode = body.GetILBytes() };
      }
    }

    private static (CorDebugProcess, CorDebugThread, CorDebugModule) Process(string debuggee)
    {
      var process = new CorDebugProcess { Id = 1 };
      var thread = new CorDebugThread(process, 3);
      return (process, thread, new CorDebugModule(Debuggee.Build(debuggee)));
    }

    [Fact]
    public void StepLineSendsTheLinesRangeAndStopsOnTheNextLine()
    {
      var (process, thread, module) = Process("CorStepping");
      var main = Function(module, "CorStepping", "Main");
      var frame = new CorDebugILFrame(main, 0);
      thread.Frames.Add(frame);
      var events = new List<TargetEventArgs>();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = container.Resolve<CorDebuggerSession>();
        session.TargetEvent += (sender, args) => events.Add(args);
        session.Run(new DebuggerStartInfo(), new SessionOptions());
        session.Stop();
        var method = session.AppDomainsManager.GetOrCreateModuleInfo(module).Symbols.GetMethod(main.Token, global::Debugger.Common.SymbolsSourceType.SequencePoints, false);
        var points = method.SequencePoints.Where(p => !p.IsHidden).ToArray();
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
        Assert.False(process.IsRunning);
      }
    }

    [Fact]
    public void SmartStepIntoListsTheTwoCallsOfTheStatementFromTheIL()
    {
      var (process, thread, module) = Process("CorStepping");
      var main = Function(module, "CorStepping", "Main");
      var frame = new CorDebugILFrame(main, 0);
      thread.Frames.Add(frame);
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = container.Resolve<CorDebuggerSession>();
        session.Run(new DebuggerStartInfo(), new SessionOptions());
        session.Stop();
        var method = session.AppDomainsManager.GetOrCreateModuleInfo(module).Symbols.GetMethod(main.Token, global::Debugger.Common.SymbolsSourceType.SequencePoints, false);
        frame.ILOffset = (uint)method.SequencePoints.Single(p => p.StartLine == 19).Offset;

        var info = session.GetSmartStepIntoInfo();
        Assert.Equal(new[] { "A", "B" }, info.Route.Select(e => e.MethodName));
        Assert.Equal(0, info.CurrentIndex);
        Assert.Equal(main.Token, info.CalleeMethodToken);
      }
    }

    [Fact]
    public void CorDebugUtilNamesKnownResultsAndFindsStateMachineMoveNext()
    {
      Assert.Equal("Evaluation is not allowed: The thread is in native code",
        new COMException("", unchecked((int)0x80131C25)).TryConvertToEvalException()?.Message);
      Assert.Null(new COMException("", unchecked((int)0x80004005)).TryConvertToEvalException());
      Assert.Equal("Attempt to SetIP into finally block", CorDebugUtil.GetSetIPErrorMessage(unchecked((int)0x8013130E)));
      Assert.StartsWith("Unexpected error", CorDebugUtil.GetSetIPErrorMessage(unchecked((int)0x80004005)));
      Assert.Equal(5, CorDebugUtil.CallHandlingComExceptions<int>(() => throw new COMException("x"), "call", 5));

      var (process, _, module) = Process("CorStepping");
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, process))
      {
        var session = container.Resolve<CorDebuggerSession>();
        Assert.True(Function(module, "<Later>d__3", "MoveNext").IsStateMachineMoveNextMethod(session));
        Assert.False(Function(module, "CorStepping", "Main").IsStateMachineMoveNextMethod(session));
      }
    }
  }
}
