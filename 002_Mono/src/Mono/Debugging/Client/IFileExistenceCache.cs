/*
 * Answers whether a path exists, as a FileSystemPath.Existence value.
 */
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Client
{
  public interface IFileExistenceCache
  {
    FileSystemPath.Existence Exists([NotNull] FileSystemPath path);
  }
}
