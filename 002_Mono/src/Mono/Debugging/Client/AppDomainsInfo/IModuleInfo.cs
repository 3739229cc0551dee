using JetBrains.Annotations;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// A module of the debugged program as the session knows it.
  /// </summary>
  public interface IModuleInfo
  {
    [NotNull]
    IModuleSymbols Symbols { get; }
  }
}
