using JetBrains.Annotations;

namespace Mono.Debugging.ModuleSymbols
{
  public static class ReadonlyModuleSymbolsEx
  {
    /// <summary>
    /// Whether sources decompiled from the module stand in for missing ones: never here, as no
    /// decompiler is in the build.
    /// </summary>
    public static bool DecompiledSourcesEnabled([NotNull] this IReadonlyModuleSymbols symbols) => false;
  }
}
