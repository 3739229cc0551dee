/*
 * Holds the imports of one scope and links to an optional parent, forming a chain.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public interface IManagedImportScope
  {
    [CanBeNull]
    IManagedImportScope Parent { get; }

    [NotNull]
    IReadOnlyList<IManagedImport> Imports { get; }
  }
}
