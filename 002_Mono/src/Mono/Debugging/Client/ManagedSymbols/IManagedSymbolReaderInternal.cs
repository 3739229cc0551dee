using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Provide internal API of managed symbol reader. Not expected to be used outside of C# core.
  /// </summary>
  public interface IManagedSymbolReaderInternal : IManagedSymbolReader
  {
    /// <summary>
    /// Reference to metadata instance to get simple information about assembly.
    /// </summary>
    [CanBeNull]
    IMetadataAssemblyInternals Metadata { get; }
    
    /// <summary>
    /// Gets document by its index in internal table.
    /// </summary>
    /// <param name="index">Document index.</param>
    /// <returns>Document.</returns>
    [CanBeNull]
    IManagedSymbolDocument GetDocument(int index);

    /// <summary>
    /// Gets all methods that owner specified document.
    /// </summary>
    /// <param name="index">Document index.</param>
    /// <returns>All method of documents.</returns>
    [NotNull]
    IManagedSymbolMethod[] GetMethodsFromDocument(int index);
  }
}
