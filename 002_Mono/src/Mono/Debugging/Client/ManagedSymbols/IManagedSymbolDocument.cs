using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Provide logic to work with symbol source document.
  /// </summary>
  public interface IManagedSymbolDocument
  {
    /// <summary>
    /// Origin of the document debug data.
    /// </summary>
    DebugDataOrigin Origin { get; }
    
    /// <summary>
    /// URL of document.
    /// </summary>
    [NotNull]
    FileSystemPath URL { get; }

    /// <summary>
    /// All methods for this document.
    /// </summary>
    [NotNull]
    IManagedSymbolMethod[] Methods { get; }

    /// <summary>
    /// Gets checksum of document or NULL if checksum is not present.
    /// </summary>
    [CanBeNull]
    byte[] Checksum { get; }
    
    /// <summary>
    /// Document checksum algorithm id
    /// </summary>
    Guid CheckSumAlgorithmId { get; }

    /// <summary>
    /// The document's source language, or NULL if the symbols don't say.
    /// </summary>
    Guid? LanguageId { get; }
  }
}
