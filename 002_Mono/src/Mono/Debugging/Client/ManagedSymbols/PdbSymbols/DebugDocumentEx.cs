using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public static class DebugDocumentEx
  {
    /// <summary>
    /// The document of a reader; its URL is the translated path, or the path as the symbols write it
    /// when there is no translation.
    /// </summary>
    [NotNull]
    public static ManagedPdbSymbolDocument ToManagedPdbDocument([NotNull] this DebugDocument document, [NotNull] IManagedSymbolReaderInternal reader,
                                                                DebugDataOrigin origin, [CanBeNull] Func<string, FileSystemPath> translatePath = null)
    {
      var url = translatePath?.Invoke(document.URL) ?? FileSystemPath.TryParse(document.URL);
      return new ManagedPdbSymbolDocument(url, document.ChecksumAlgorithmId, document.Checksum, reader, document.Index, origin)
        { LanguageId = document.Language };
    }
  }
}
