/*
 * Exercises small debugger utilities with direct input-and-output checks: log-friendly string
 * shortening, performance-counter tick conversion, NGen name mapping, cached values rebuilt when
 * invalid, output-assembly detection, stack frame classification, origin and status conversions, a
 * keyed object-info cache that disposes entries, Roslyn warm-up and metadata reference validation.
 * The nested classes are minimal implementations of the interfaces and base classes these
 * utilities read, each exposing just what the checks need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.ExternalProviders;
using Mono.Debugging.Utils;
using Xunit;

namespace Mono.Debugging.Tests.Utils
{
  public class UtilitiesTests
  {
    /// <summary>
    /// Serves as its own properties object, so the frame extension methods read the FrameOrigin and
    /// FrameKind that the test changes between asserts.
    /// </summary>
    private class Frame : StackFrame<object>, IStackFrameProperties
    {
      public Frame() : base(null, null)
      {
      }

      public override IStackFrameProperties Properties => this;
      public StackFrameOrigin FrameOrigin { get; set; }
      public StackFrameKind FrameKind { get; set; }
      public string MethodName => null;
      public SourceLocation SourceLocation => null;
    }

    private class OutputAssemblies : IOutputAssembliesProvider
    {
      public IReadOnlyCollection<FileSystemPath> Paths { get; set; }
      public IReadOnlyCollection<FileSystemPath> GetOutputAssembliesSync() => Paths;
    }

    /// <summary>
    /// Keeps only messages whose level compares at or below WARN, so warm-up can be checked for
    /// producing no warnings.
    /// </summary>
    private class WarningsLogger : ILogger
    {
      public readonly List<string> Warnings = new List<string>();
      public string Category => "test";
      public bool IsEnabled(LoggingLevel level) => true;

      public void Log(LoggingLevel level, string message, Exception exception = null)
      {
        if (level <= LoggingLevel.WARN)
          Warnings.Add(message);
      }
    }

    [Fact]
    public void UtilitiesAnswerOnTheirInput()
    {
      // A newline ends the kept text and an ellipsis marks the cut; with a limit of 3 the quoted
      // form keeps abc inside the quotes.
      Assert.Equal("ab…", "ab\ncd".LogFriendly());
      Assert.Equal("“abc…”", "abcdef".LogFriendlyQuoted(3));
      var sb = new StringBuilder();
      // Within a limit of 8 the first two items fit and the rest becomes an ellipsis.
      sb.AppendLogFriendly(new[] { "one", "two", "three" }, 8);
      Assert.Equal("“one”, “two”…", sb.ToString());

      // Ticks equal to one Stopwatch frequency are one second, 1000 ms to 6 decimals; the round
      // trip from a TimeSpan may lose up to 10 ticks.
      Assert.Equal(1000.0, QpcUtils.QpcTicksToMs(System.Diagnostics.Stopwatch.Frequency), 6);
      Assert.InRange(QpcUtils.QpcTicksToDateTimeTicks(TimeSpan.FromSeconds(1).ToQpcTicks()), TimeSpan.TicksPerSecond - 10, TimeSpan.TicksPerSecond);
      // The .ni part is removed from an NGen image path, and a name without it comes back
      // unchanged.
      Assert.Equal("/gac/Foo.dll", NgenUtil.GetOrdinaryAssemblyNameFromNGen(FileSystemPath.TryParse("/gac/Foo.ni.dll")).FullPath);
      Assert.Equal("Foo.dll", NgenUtil.GetOrdinaryAssemblyNameFromNGen("Foo.dll"));

      // created counts factory calls: the value is built once while the timestamp stays 1, and a
      // move to 2 makes it invalid so the next read builds 2.
      var timestamp = 1;
      var created = 0;
      var timestamped = new TimestampedValue<int>(() => timestamp, () => ++created);
      Assert.Equal(1, timestamped.Value);
      Assert.Equal(1, timestamped.Value);
      timestamp = 2;
      Assert.False(timestamped.IsValid());
      Assert.Equal(2, timestamped.Value);
      // Only even values pass the check: the first read builds 3, the next finds 3 odd and builds
      // 4, which is then kept; Reset forces a fresh build of 5.
      var simple = new SimpleInvalidatableValue<int>(() => ++created, value => value % 2 == 0);
      Assert.Equal(3, simple.Value);
      Assert.Equal(4, simple.Value);
      Assert.Equal(4, simple.Value);
      simple.Reset();
      Assert.Equal(5, simple.Value);

      // Null and empty path lists both mean there are no output assemblies.
      Assert.False(new OutputAssemblies().HasOutputProjectAssemblies());
      Assert.False(new OutputAssemblies { Paths = new FileSystemPath[0] }.HasOutputProjectAssemblies());
      Assert.True(new OutputAssemblies { Paths = new[] { FileSystemPath.TryParse("/out/App.dll") } }.HasOutputProjectAssemblies());

      var frame = new Frame { FrameOrigin = StackFrameOrigin.External, FrameKind = StackFrameKind.NativeFrame };
      Assert.True(frame.IsExternal());
      Assert.True(frame.IsNonUserCode());
      Assert.False(frame.IsDecompiled());
      Assert.True(frame.IsNative());
      frame.FrameOrigin = StackFrameOrigin.UserCode;
      frame.FrameKind = StackFrameKind.ILFrame;
      Assert.True(frame.IsUserCode());
      Assert.False(frame.IsNative());
    }

    private class Info : IDisposable
    {
      public bool Disposed;
      public void Dispose() => Disposed = true;
    }

    /// <summary>
    /// Entries are keyed by string length, so abc and xyz share one info; removing by either string
    /// drops that entry and disposes its info.
    /// </summary>
    private class Infos : ObjectInfoBase<int, string, Info>
    {
      protected override int GetKey(string obj) => obj.Length;
      protected override Info CreateObjectInfo(string obj) => new Info();
      public Info GetOrCreate(string obj) => GetOrCreateObjectInfo(obj);
      public Info TryGet(string obj) => TryGetObjectInfo(obj);
      public bool Remove(string obj) => RemoveObjectInfo(obj);
    }

    [Fact]
    public void OriginsStatusesAndObjectInfosAnswerOnTheirInput()
    {
      Assert.Equal(StackFrameOrigin.UserCode, DebugDataOrigin.NONE.ToFrameOrigin());
      Assert.Equal(StackFrameOrigin.External, DebugDataOrigin.EXTERNAL.ToFrameOrigin());
      Assert.Equal(StackFrameOrigin.Decompiled, DebugDataOrigin.DECOMPILE.ToFrameOrigin());
      Assert.Equal(StackFrameOrigin.UserCode, ExternalCodeInfo.Unsure.ToFrameOrigin());
      Assert.Equal(StackFrameOrigin.External, ExternalCodeInfo.ExternalCode.ToFrameOrigin());
      // A value outside the enum's members throws instead of mapping to a default origin.
      Assert.Throws<ArgumentOutOfRangeException>(() => ((ExternalCodeInfo) 7).ToFrameOrigin());

      // A result built only from a status carries no hints.
      var completed = DFACompletedResult.Create(DFACompletionStatus.RoslynRecompilationError);
      Assert.True(completed.CompletionStatus.IsExceptionCausedByRoslynRecompilation());
      Assert.Empty(completed.Hints);
      Assert.False(DFACompletionStatus.Completed.IsExceptionCausedByRoslynRecompilation());

      using (var infos = new Infos())
      {
        var info = infos.GetOrCreate("abc");
        Assert.Same(info, infos.GetOrCreate("xyz"));
        Assert.True(infos.Remove("abc"));
        Assert.True(info.Disposed);
        Assert.Null(infos.TryGet("abc"));
      }
    }

    [Fact]
    public void RoslynWarmsUpAndTellsAssembliesFromOtherFiles()
    {
      var logger = new WarningsLogger();
      RoslynUtil.WarmUpRoslyn(logger);
      Assert.Empty(logger.Warnings);

      // A fresh random temp directory keeps the emitted files apart from other runs.
      var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
      var compilation = CSharpCompilation.Create("Lib", new[] { CSharpSyntaxTree.ParseText("public class C {}") },
        new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
      var assemblyPath = Path.Combine(directory, "Lib.dll");
      var modulePath = Path.Combine(directory, "Lib.netmodule");
      var textPath = Path.Combine(directory, "Lib.txt");
      // The same source emitted as an assembly and as a netmodule, plus a text file, yields one
      // valid and two invalid references: only a real assembly image is accepted.
      Assert.True(compilation.Emit(assemblyPath).Success);
      Assert.True(compilation.WithOptions(new CSharpCompilationOptions(OutputKind.NetModule)).Emit(modulePath).Success);
      File.WriteAllText(textPath, "not an image");

      Assert.True(MetadataReference.CreateFromFile(assemblyPath).IsValidReference());
      Assert.False(MetadataReference.CreateFromFile(modulePath).IsValidReference());
      Assert.False(MetadataReference.CreateFromFile(textPath).IsValidReference());
      // Netmodule metadata loads but is not valid assembly metadata.
      using (var metadata = AssemblyMetadata.CreateFromFile(modulePath))
        Assert.False(metadata.IsValidAssemblyMetadata());
    }
  }
}
