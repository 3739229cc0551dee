using System;
using System.IO;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Client.DummyDebugger
{
  /// <summary>
  /// Every overload returns null for any assembly, stream or symbols kind. The session's
  /// PortablePdb SymbolsKind does not change this.
  /// </summary>
  public class DummyManagedSymbolFactory : IManagedSymbolReaderFactory
  {
    public IManagedSymbolReader CreateManagedSymbolReader(FileSystemPath assemblyPath, DebugSymbolsKind symbolsKind,
      IMetadataAssemblyInternals metadata = null, Func<string, FileSystemPath> translatePath = null)
    {
      return null;
    }

    public IManagedSymbolReader CreateManagedSymbolReader(Stream stream, DebugSymbolsKind symbolsKind,
      IMetadataAssemblyInternals metadata = null, Func<string, FileSystemPath> translatePath = null)
    {
      return null;
    }
  }
}
