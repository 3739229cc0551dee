/*
 * Answers every symbol and module query as unknown. It gives no symbol reader, no provider for any
 * MVID, FileSystemPath.Empty rather than null for a module path, and null for document and method
 * lookups. The nullable ExternalSymbol results come back as null, not as a default struct value.
 */
using System;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyDebugDataProvider : IDebugDataProvider
  {
    public IManagedSymbolReader GetSymbolReader(FileSystemPath modulePath, Guid mvid, bool canGetInfoFromHost)
    {
      return null;
    }

    public bool HasProviderForModule(Guid mvid)
    {
      return false;
    }

    public FileSystemPath TryGetModulePath(Guid mvid)
    {
      return FileSystemPath.Empty;
    }

    public Tuple<IManagedSymbolDocument, Guid> GetDocumentAndMvid(IUserDebugPath userPath, bool canGetInfoFromHost)
    {
      return null;
    }

    public ExternalSymbol<DebugMethod>? GetMethod(Guid mvid, uint token, ExternalSymbols symbols)
    {
      return null;
    }

    public ExternalSymbol<DebugDocument>? GetDocument(IUserDebugPath userPath, ExternalSymbols symbols)
    {
      return null;
    }
  }
}
