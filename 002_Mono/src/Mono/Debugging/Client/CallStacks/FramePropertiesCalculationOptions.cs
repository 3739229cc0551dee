using Debugger.Common;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// How a frame's properties are worked out: from which of its module's symbols.
  /// </summary>
  public class FramePropertiesCalculationOptions
  {
    public FramePropertiesCalculationOptions(SymbolsSourceType symbolsSourceType)
    {
      SymbolsSourceType = symbolsSourceType;
    }

    public SymbolsSourceType SymbolsSourceType { get; }
  }
}
