using System;
using System.Collections.Generic;
using JetBrains.Util;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Compares source files with the hashes in the symbols, with one hash function per algorithm name.
  /// </summary>
  public class SourceHashChecker
  {
    private readonly ILogger myLogger;
    private readonly Dictionary<string, Func<byte[], byte[]>> myHashFunctions;

    public SourceHashChecker(ILogger logger, Dictionary<string, Func<byte[], byte[]>> hashFunctions)
    {
      myLogger = logger;
      myHashFunctions = hashFunctions;
    }
  }
}
