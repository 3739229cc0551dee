using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Provide API for debugger symbols.
  /// </summary>
  public interface IManagedSymbolReader : IDisposable
  {
    /// <summary>
    /// Gets the method by its token.
    /// </summary>
    /// <param name="token">Managed token of method.</param>
    /// <returns>Information about method.</returns>
    [CanBeNull]
    IManagedSymbolMethod GetMethod(uint token);
    
    /// <summary>
    /// Gets document by its URL.
    /// </summary>
    /// <param name="url">URL of document.</param>
    /// <returns>Document.</returns>
    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] FileSystemPath url);
    
    /// <summary>
    /// Gets all document from reader.
    /// </summary>
    [NotNull]
    IManagedSymbolDocument[] GetDocuments();
  }
}
