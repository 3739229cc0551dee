// Replacement for JetBrains.Metadata's DebugData: the debug data of one module, its documents and the
// methods that have debug records.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug
{
  public class DebugData
  {
    private readonly Dictionary<uint, DebugMethod> myMethods;

    public DebugData([CanBeNull] string originalPdbFilePath, [NotNull] IReadOnlyList<DebugDocument> documents,
                     [NotNull] IEnumerable<DebugMethod> methods)
    {
      OriginalPdbFilePath = originalPdbFilePath;
      Documents = documents;
      myMethods = methods.ToDictionary(method => method.Token.Value);
    }

    [CanBeNull]
    public string OriginalPdbFilePath { get; }

    /// <summary>
    /// In the order of the symbols' document table; a document's Index is its place here.
    /// </summary>
    [NotNull]
    public IReadOnlyList<DebugDocument> Documents { get; }

    [NotNull]
    public IEnumerable<DebugMethod> Methods => myMethods.Values;

    [CanBeNull]
    public DebugDocument TryGetDocument(int index)
    {
      return index >= 0 && index < Documents.Count ? Documents[index] : null;
    }

    [CanBeNull]
    public DebugDocument TryGetDocument([NotNull] FileSystemPath url)
    {
      return Documents.FirstOrDefault(document => FileSystemPath.TryParse(document.URL).Equals(url));
    }

    [CanBeNull]
    public DebugMethod TryGetMethod(MetadataToken token)
    {
      return myMethods.TryGetValue(token.Value, out var method) ? method : null;
    }
  }
}
