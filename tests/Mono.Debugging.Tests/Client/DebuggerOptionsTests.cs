using Autofac;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.DummyDebugger;
using Xunit;

namespace Mono.Debugging.Tests.Client
{
  public class DebuggerOptionsTests
  {
    private class SessionOptions : IDebuggerSessionOptions, IEvaluationOptions
    {
      public IEvaluationOptions EvaluationOptions => this;

      public IInterpreterOptions InterpreterOptions { get; } = Mono.Debugging.Client.DebuggerOptions.InterpreterOptions.DontHook;

      public bool ProjectAssembliesOnly => false;

      public bool EnableExternalSourceDebug => false;

      public bool StepOverPropertiesAndOperators => false;

      public bool DisableSteppingHandlers => false;
    }

    [Fact]
    public void ACookieChangesTheSessionsInterpreterOptionsUntilDisposed()
    {
      var options = new SessionOptions();
      var interpreterOptions = (InterpreterOptions)options.InterpreterOptions;
      using (var container = DebuggerSessionContainer.Build(DummyDebuggerType.Instance))
      {
        var session = container.Resolve<IDebuggerSession>();
        session.Run(new DebuggerStartInfo { Command = "/bin/true" }, options);

        using (new InterpreterOptionsCookie(session, o => ((InterpreterOptions)o).HookStringMethods = false))
        {
          Assert.False(interpreterOptions.HookStringMethods);
          Assert.True(interpreterOptions.HookObjectMethods);
          Assert.False(interpreterOptions.Hook_DFAHelperMethods);
        }

        Assert.True(interpreterOptions.HookStringMethods);
        Assert.Same(interpreterOptions, session.Options.EvaluationOptions.InterpreterOptions);

        var dump = session.Options.DumpToString();
        Assert.StartsWith("SessionOptions dump", dump);
        Assert.Contains("  EvaluationOptions: {\n    InterpreterOptions: " + typeof(InterpreterOptions).FullName + "\n  }", dump.Replace("\r", ""));
        Assert.Contains("Dumped in ", dump);
      }
      Assert.Equal("Line: True, Module: False, ParameterNames: True, ParameterTypes: True, ParameterValues: False",
        new StackFrameFormat(new StackFrameFormat()).ToString());
    }
  }
}
