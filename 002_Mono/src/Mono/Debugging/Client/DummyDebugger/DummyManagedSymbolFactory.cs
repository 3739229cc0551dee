using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.SymReaders;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Mono.Debugging.Client.DummyDebugger
{
  /// <summary>
  /// Every overload returns null for any assembly, file, byte array or symbols kind. The session's
  /// PortablePdb SymbolsKind does not change this.
  /// </summary>
  public class DummyManagedSymbolFactory : IManagedSymbolReaderFactory
  {
    public SymbolsData CreateManagedSymbolReaderForAssembly(Lifetime lifetime, FileSystemPath assemblyPath, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter)
    {
      return null;
    }

    public SymbolsData CreateManagedSymbolReader(Lifetime lifetime, FileSystemPath symbolFilePath, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter)
    {
      return null;
    }

    public SymbolsData CreateManagedSymbolReader(Lifetime lifetime, byte[] symbolsArray, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter)
    {
      return null;
    }
  }
}
