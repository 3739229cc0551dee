/*
 * Holds a symbol document's path, checksum data, language and origin. On first access it fetches
 * the methods that use the document from the internal reader by the document's index, then caches
 * them.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbSymbolDocument : IManagedSymbolDocument
  {
    private readonly IManagedSymbolReaderInternal myInternalReader;
    private readonly int myIndex;
    private IManagedSymbolMethod[] myMethods;

    public DebugDataOrigin Origin { get; }

    public FileSystemPath URL { get; }

    public Guid CheckSumAlgorithmId { get; }

    public byte[] Checksum { get; }

    public Guid? LanguageId { get; set; }

    /// <summary>
    /// The index must be the one the reader keyed this document under. ManagedPdbSymbolReader
    /// returns an empty array for an unknown index, and that empty result is cached like any other.
    /// </summary>
    public IManagedSymbolMethod[] Methods => myMethods ?? (myMethods = myInternalReader.GetMethodsFromDocument(myIndex));
 
    /// <summary>
    /// The checksum may be null. The index and reader tie this document back to the reader's
    /// per-index method sets.
    /// </summary>
    public ManagedPdbSymbolDocument([NotNull] FileSystemPath url, Guid checkSumAlgorithmId, [CanBeNull] byte[] checksum,
                                    [NotNull] IManagedSymbolReaderInternal internalReader, int index, DebugDataOrigin origin)
    {
      URL = url;
      CheckSumAlgorithmId = checkSumAlgorithmId;
      Checksum = checksum;
      myInternalReader = internalReader;
      myIndex = index;
      Origin = origin;
    }
  }
}
