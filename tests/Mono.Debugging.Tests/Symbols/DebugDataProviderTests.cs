using System;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using Debugger.Common;
using Debugger.Common.PathResolution;
using JetBrains.Debugger.CorApi.InMemory;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Debug.Pdb;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Soft;
using Mono.Debugging.Win32;
using Xunit;

namespace Mono.Debugging.Tests.Symbols
{
  public class DebugDataProviderTests
  {
    private static readonly FileSystemPath ourModule = FileSystemPath.TryParse(SymbolsFixture.ExePath);
    private static readonly uint ourMain = SymbolsFixture.Token("Program", "Main");

    /// <summary>
    /// The IDE of the tests: it has decompiled debug data for the debuggee and nothing else.
    /// </summary>
    private class Ide : ITypeDebugInfoProvider
    {
      private readonly ExtendedDebugData myData = new ExtendedDebugData(
        PdbReader.ReadPdb(FileSystemPath.TryParse(Path.ChangeExtension(SymbolsFixture.ExePath, ".pdb")), PdbParseLevel.PdbExtraData).DebugData,
        DebugDataOrigin.DECOMPILE, SymbolsFixture.Mvid, ourModule);

      public int Requests { get; private set; }

      public Task<ExtendedDebugData> GetTypeDebugInfoFromToken(FileSystemPath modulePath, uint token)
      {
        Requests++;
        // Any module other than the fixture gets a null result, though the request is still
        // counted.
        return Task.FromResult(modulePath.Equals(ourModule) ? myData : null);
      }

      public Task<ExtendedDebugData> GetTypeDebugInfoFromDocument(IUserDebugPath userPath)
      {
        Requests++;
        return Task.FromResult(userPath.Path.FullPath == SymbolsFixture.SourcePath ? myData : null);
      }
    }

    [Fact]
    public void AnswersAMethodFromTheDebugDataTheIdeHandsIn()
    {
      var ide = new Ide();
      // The Cor debugger type is built over an in-memory CorDebugProcess, with the Ide passed in
      // as its data source.
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, new CorDebugProcess(), ide))
      {
        var provider = container.Resolve<IDebugDataProvider>();

        var method = provider.GetSymbolReader(ourModule, SymbolsFixture.Mvid, true).GetMethod(ourMain);

        Assert.Equal(9, method.SequencePoints[1].StartLine);
        Assert.Equal(DebugDataOrigin.DECOMPILE, method.SequencePoints[1].Document.Origin);
        // After the reader is created, the provider can map the Mvid back to the module path.
        Assert.Equal(ourModule, provider.TryGetModulePath(SymbolsFixture.Mvid));
        // GetMethod with ExternalSymbols.Cached must return the same method, compared by token.
        Assert.Equal(method.Token, provider.GetMethod(SymbolsFixture.Mvid, ourMain, ExternalSymbols.Cached)?.Symbol.Token.Value);
      }
    }

    [Fact]
    public void AnswersNothingForAModuleTheIdeDoesNotKnow()
    {
      var ide = new Ide();
      using (var container = DebuggerSessionContainer.Build(CorDebuggerType.Instance, new CorDebugProcess(), ide))
      {
        var provider = container.Resolve<IDebugDataProvider>();
        var other = FileSystemPath.TryParse(Path.Combine(Path.GetTempPath(), "Other.dll"));

        // Only this first call reaches the Ide, which returns null for the unknown path.
        Assert.Null(provider.GetSymbolReader(other, Guid.NewGuid(), true).GetMethod(ourMain));
        Assert.Null(provider.GetMethod(Guid.NewGuid(), ourMain, ExternalSymbols.FromHost));
        Assert.Null(provider.GetSymbolReader(ourModule, SymbolsFixture.Mvid, false).GetMethod(ourMain));
        // A single request in total means the unknown Mvid and the reader created with the flag
        // false never asked the Ide.
        Assert.Equal(1, ide.Requests);
      }
    }

    [Fact]
    public void ModuleSymbolsOfASessionReadThePdbAndThePromotedExternalSymbols()
    {
      var ide = new Ide();
      using (var container = DebuggerSessionContainer.Build(SoftDebuggerType.Instance, ide))
      {
        var session = container.Resolve<SoftDebuggerSession>();
        var symbols = session.ModuleSymbols.GetOrCreate(ourModule, SymbolsFixture.Mvid);

        // GetOrCreate returns the cached instance for the same module and Mvid.
        Assert.Same(symbols, session.ModuleSymbols.GetOrCreate(ourModule, SymbolsFixture.Mvid));
        // Without external symbols, Main resolves from the module's own PDB, with origin NONE.
        Assert.Equal(DebugDataOrigin.NONE, symbols.GetMethod(ourMain, SymbolsSourceType.All, false).Documents[0].Origin);
        Assert.Null(symbols.GetMethod(ourMain, SymbolsSourceType.ExternalSourceDebug, false));
        // Asking for ExternalSourceDebug with the flag true fetches the Ide data; this is the only
        // Ide request in the test.
        Assert.Equal(DebugDataOrigin.DECOMPILE, symbols.GetMethod(ourMain, SymbolsSourceType.ExternalSourceDebug, true).Documents[0].Origin);
        Assert.Equal(1, ide.Requests);
        // Promotion makes the external symbols answer All queries, and demotion brings back the
        // PDB answer.
        symbols.PromoteExternalSymbols();
        Assert.Equal(DebugDataOrigin.DECOMPILE, symbols.GetMethod(ourMain, SymbolsSourceType.All, false).Documents[0].Origin);
        symbols.DemoteExternalSymbols();
        Assert.Equal(DebugDataOrigin.NONE, symbols.GetMethod(ourMain, SymbolsSourceType.All, false).Documents[0].Origin);
      }
    }
  }
}
