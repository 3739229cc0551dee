using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Lists the calls in an IL range of a function, for the documents of the languages it applies to.
  /// </summary>
  public interface ICorSequencePointInvokedMethodsProvider
  {
    int Priority { get; }

    bool IgnoreHiddenSequencePoints { get; }

    bool IsApplicable(IManagedSymbolDocument symbolDocument);

    List<SmartStepIntoElement> GetSmartStepIntoElements(ICorDebugFunction function, uint startIp, uint endIp,
      IMetadataMethod metadataMethod, IMetadataAssemblyInternals metadata, TypeDecodeContext decodeContext,
      out bool shouldBreakSmartStepInto);
  }
}
