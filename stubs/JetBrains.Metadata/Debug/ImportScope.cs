// Replacement for JetBrains.Metadata's ImportScope: the namespaces and types a scope imports, with the
// imports of its parent scope outside it.
using System.Collections.Generic;
using JetBrains.Annotations;

namespace JetBrains.Metadata.Debug
{
  public class ImportScope
  {
    public ImportScope([CanBeNull] ImportScope parent, [NotNull] IReadOnlyList<Import> imports)
    {
      Parent = parent;
      Imports = imports;
    }

    [CanBeNull]
    public ImportScope Parent { get; }

    [NotNull]
    public IReadOnlyList<Import> Imports { get; }
  }
}
