using System;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

using Microsoft.CodeAnalysis;


namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Create IManagedSymbolReader.
  /// </summary>
  public interface IManagedSymbolReaderFactory
  {
    /// <summary>
    /// Creates managed symbol reader.
    /// </summary>
    /// <param name="assemblyPath">Path to assembly.</param>
    /// <param name="symbolsKind">Kind of symbols file.</param>
    /// <param name="metadata">Assembly metadata.</param>
    /// <param name="translatePath">Function translating paths.</param>
    /// <returns>Common reader.</returns>
    [CanBeNull]
    IManagedSymbolReader CreateManagedSymbolReader(
      [NotNull] FileSystemPath assemblyPath,
      DebugSymbolsKind symbolsKind,
      [CanBeNull] IMetadataAssemblyInternals metadata = null,
      [CanBeNull] Func<string, FileSystemPath> translatePath = null);

    /// <summary>
    /// Creates managed symbol reader.
    /// </summary>
    /// <param name="stream">Assembly stream.</param>
    /// <param name="symbolsKind">Kind of symbols file.</param>
    /// <param name="metadata">Assembly metadata.</param>
    /// <param name="translatePath">Function translating paths.</param>
    /// <returns>Common reader.</returns>
    [CanBeNull]
    IManagedSymbolReader CreateManagedSymbolReader(
      [NotNull] Stream stream,
      DebugSymbolsKind symbolsKind,
      [CanBeNull] IMetadataAssemblyInternals metadata = null,
      [CanBeNull] Func<string, FileSystemPath> translatePath = null);
  }
}
