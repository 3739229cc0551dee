using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.ExternalProviders
{
  /// <summary>
  /// Handed in by the host: the assemblies its projects build.
  /// </summary>
  public interface IOutputAssembliesProvider
  {
    [CanBeNull]
    IReadOnlyCollection<FileSystemPath> GetOutputAssembliesSync();
  }
}
