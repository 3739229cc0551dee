/*
 * Indexes parsed PDB debug data when constructed, then answers lookups from that index.
 * BuildReader walks each method's sequence point document indices and creates one document wrapper
 * per index. It collects the methods that reference each document. It also records the document
 * under its translated path when translation succeeds. Lookups by index or path read these
 * dictionaries. Lookup by token goes to the debug data directly and builds a new method wrapper on
 * each call. Dispose only clears the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;
using JetBrains.Util.Caches;
using JetBrains.Util.Logging;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbSymbolReader : IManagedPdbSymbolReaderInternal
  {
    private readonly DebugData myDebugData;
    private readonly DebugDataOrigin myOrigin;

    [NotNull]
    private readonly Dictionary<int, (IManagedSymbolDocument document, HashSet<IManagedSymbolMethod> method)> myDebugInfo;

    [NotNull]
    private readonly Dictionary<FileSystemPath, IManagedSymbolDocument> myUrlToDocument;

    private readonly ILogger myLogger = Logger.GetLogger<ManagedPdbSymbolReader>();

    public DebugInfoType Type { get; }

    /// <summary>
    /// The factory passes its own cache here so its readers share it. When the reader is
    /// constructed directly without one, this is null.
    /// </summary>
    public DirectMappedCache<ImportScope, IReadOnlyList<IManagedImport>> SharedCache { get; }

    public JetBrains.Metadata.Reader.API.IMetadataAssemblyInternals Metadata { get; }

    public ManagedPdbSymbolReader([NotNull] DebugData debugData, DebugDataOrigin origin, DebugInfoType type,
                                  [CanBeNull] JetBrains.Metadata.Reader.API.IMetadataAssemblyInternals metadata = null,
                                  [CanBeNull] Func<string, FileSystemPath> translatePath = null,
                                  DirectMappedCache<ImportScope, IReadOnlyList<IManagedImport>> sharedCache = null)
    {
      Type = type;
      Metadata = metadata;
      SharedCache = sharedCache;
      myDebugData = debugData;
      myOrigin = origin;

      myUrlToDocument = new Dictionary<FileSystemPath, IManagedSymbolDocument>();
      myDebugInfo = new Dictionary<int, (IManagedSymbolDocument, HashSet<IManagedSymbolMethod>)>();
      // Without a translator, URLs are parsed as given with FileSystemPath.TryParse.
      BuildReader(debugData, translatePath ?? (s => FileSystemPath.TryParse(s)));
    }

    /// <summary>
    /// Each call makes a new wrapper, so two calls for one token return different objects with
    /// separate lazy caches.
    /// </summary>
    public IManagedSymbolMethod GetMethod(uint token)
      => myDebugData.TryGetMethod(new JetBrains.Metadata.Access.MetadataToken(token)) is { } method
        ? new ManagedPdbSymbolMethod(method, this)
        : null;

    public IManagedSymbolDocument GetDocument(FileSystemPath url)
      => myUrlToDocument.TryGetValue(url, out var document)
        ? document
        : null;

    public IManagedSymbolDocument[] GetDocuments()
      => myUrlToDocument.Values.ToArray();

    public IManagedSymbolDocument GetDocument(int index)
      => myDebugInfo.TryGetValue(index, out var d)
        ? d.document
        : null;

    /// <summary>
    /// Returns a copy of the set, so callers cannot change the index. The order follows the HashSet
    /// and is not defined.
    /// </summary>
    public IManagedSymbolMethod[] GetMethodsFromDocument(int index)
      => myDebugInfo.TryGetValue(index, out var d)
        ? d.method.ToArray()
        : EmptyArray<IManagedSymbolMethod>.Instance;

    public void Dispose()
    {
      // After this, document and method-by-index lookups return null or empty. GetMethod still
      // works because it reads the debug data directly.
      myDebugInfo.Clear();
      myUrlToDocument.Clear();
    }

    private void BuildReader([NotNull] DebugData debugData, [NotNull] Func<string, FileSystemPath> translatePath)
    {
      foreach (var method in debugData.Methods)
      {
        foreach (var index in method.SequencePointsDocumentIndices)
        {
          var debugDoc = debugData.TryGetDocument(index);
          if (debugDoc == null)
            continue;
          // The first method that references an index creates the document. Later methods only add
          // themselves to that document's set.
          if (!myDebugInfo.TryGetValue(index, out var tuple))
          {
            var documentFullPath = translatePath(debugDoc.URL);
            // A failed translation is only logged. The document is still created and stays
            // reachable by index.
            if (documentFullPath == null)
              myLogger.Warn($"Could not resolve FullPath {debugDoc.URL}");
            var document = debugDoc.ToManagedPdbDocument(this, myOrigin, translatePath);
            var methods = new HashSet<IManagedSymbolMethod>();
            myDebugInfo[index] = tuple = (document, methods);
            if (documentFullPath != null)
              myUrlToDocument[documentFullPath] = document;
          }

          // A new wrapper is made for each method and index pair, so a method that spans several
          // documents has a separate object in each set.
          tuple.method.Add(new ManagedPdbSymbolMethod(method, this));
        }
      }
    }
  }
}
