// Replacement for JetBrains.Metadata's DebugDocument: a source document named in the symbols.
using System;
using JetBrains.Annotations;

namespace JetBrains.Metadata.Debug
{
  public class DebugDocument
  {
    public DebugDocument(int index, [NotNull] string url, Guid checksumAlgorithmId, [CanBeNull] byte[] checksum)
    {
      Index = index;
      URL = url;
      ChecksumAlgorithmId = checksumAlgorithmId;
      Checksum = checksum;
    }

    public int Index { get; }

    /// <summary>
    /// The path as the compiler wrote it.
    /// </summary>
    [NotNull]
    public string URL { get; }

    public Guid ChecksumAlgorithmId { get; }

    /// <summary>
    /// Null when the symbols give no checksum.
    /// </summary>
    [CanBeNull]
    public byte[] Checksum { get; }

    /// <summary>
    /// The source language's id as the symbols give it.
    /// </summary>
    public Guid Language { get; set; }
  }
}
