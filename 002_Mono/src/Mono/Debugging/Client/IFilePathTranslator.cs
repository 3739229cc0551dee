/*
 * Maps file paths between real and symbol locations. Each mapping also receives a predicate over
 * paths.
 */
using System;
using JetBrains.Util;

namespace Mono.Debugging.Client
{
  public interface IFilePathTranslator
  {
    FileSystemPath TranslateRealPath(FileSystemPath filename, Func<FileSystemPath, bool> condition);
    FileSystemPath TranslateSymbolPath(FileSystemPath filename, Func<FileSystemPath, bool> condition);
  }
}
