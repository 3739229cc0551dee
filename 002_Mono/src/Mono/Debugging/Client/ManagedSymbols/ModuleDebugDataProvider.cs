using System.IO;
using System.Linq;

using Debugger.Common.PathResolution;

using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Microsoft.CodeAnalysis;

using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Responsible for getting debug information of module and only module.
  /// </summary>
  public interface IModuleDebugDataProvider
  {
    /// <summary>
    /// Path to module.
    /// </summary>
    [NotNull]
    FileSystemPath ModulePath { get; }
    
    /// <summary>
    /// Creates actual version of symbolReader. Will return symbol reader or null in case of exception.
    /// </summary>
    /// <param name="canGetInfoFromHost"><b>false</b> to not get info from host (e.g. when extracting tests or themes), <b>true</b> otherwise.</param>
    /// <returns>Symbol reader or NULL in case of errors.</returns>
    IManagedSymbolReader CreateSymbolReader(bool canGetInfoFromHost);
  }
  
  /// <summary>
  /// Form request to symbol reader instance. May use cached version of symbol reader.
  /// </summary>
  public interface IModuleDebugDataProviderInternal : IModuleDebugDataProvider
  {
    /// <summary>
    /// Gets the first method contain specified token.
    /// </summary>
    /// <param name="token"><see cref="IManagedSymbolReader.GetMethod"/>.</param>
    /// <param name="canGetInfoFromHost"><b>false</b> to not get info from host (e.g. when extracting tests or themes), <b>true</b> otherwise.</param>
    /// <returns>Method if it was found or NULL.</returns>
    [CanBeNull]
    IManagedSymbolMethod GetMethod(uint token, bool canGetInfoFromHost);

    /// <summary>
    /// Gets first document contain document for specified URL.
    /// </summary>
    /// <param name="url">see <see cref="IManagedSymbolReader.GetDocument"/>.</param>
    /// <param name="canGetInfoFromHost"><b>false</b> to not get info from host (e.g. when extracting tests or themes), <b>true</b> otherwise.</param>
    /// <returns>Document if it was found or NULL.</returns>
    [CanBeNull]
    IManagedSymbolDocument GetDocument(
      IUserDebugPath url,
      bool canGetInfoFromHost);

    /// <summary>
    /// <see cref="IManagedSymbolReader.GetDocuments()"/>.
    /// </summary>
    [NotNull]
    IManagedSymbolDocument[] GetDocuments();
    
    /// <summary>
    /// Adds extended debug data payload.
    /// </summary>
    /// <param name="data">Data to add.</param>
    void AddDebugData([NotNull] ExtendedDebugData data);
  }
}
