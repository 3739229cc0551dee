/*
 * Supplies the session's SourceHashChecker, building a new one on each call with the logger given
 * at construction. Its table maps the names SHA1, SHA256 and MD5 to functions that return their
 * input bytes unchanged.
 */
using System;
using System.Collections.Generic;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.DummyDebugger
{
  [DebuggerSessionComponent(typeof(DummyDebuggerType))]
  public class DummySourceHashCheckerProvider : ISourceHashCheckerProvider
  {
    private readonly ILogger myLogger;

    public DummySourceHashCheckerProvider(ILogger logger)
    {
      myLogger = logger;
    }

    public SourceHashChecker GetSourceHashChecker()
    {
      return new SourceHashChecker(myLogger, new Dictionary<string, Func<byte[], byte[]>>()
      {
        {"SHA1", bytes => bytes},
        {"SHA256", bytes => bytes},
        {"MD5", bytes => bytes}
      });
    }
  }
}
