using JetBrains.Annotations;
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// A method or document of external debug data, with the data it was found in.
  /// </summary>
  public struct ExternalSymbol<T>
    where T : class
  {
    public ExternalSymbol([NotNull] T symbol, [NotNull] ExtendedDebugData extendedDebugData)
    {
      Symbol = symbol;
      ExtendedDebugData = extendedDebugData;
    }

    [NotNull]
    public T Symbol { get; }

    [NotNull]
    public ExtendedDebugData ExtendedDebugData { get; }
  }
}
