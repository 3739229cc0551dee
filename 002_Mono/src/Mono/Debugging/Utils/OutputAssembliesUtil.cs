/*
 * Extension telling whether the provider currently reports any output assemblies; a null list and
 * an empty list both count as none.
 */
using Mono.Debugging.ExternalProviders;

namespace Mono.Debugging.Utils
{
  public static class OutputAssembliesUtil
  {
    public static bool HasOutputProjectAssemblies(this IOutputAssembliesProvider outputAssembliesProvider)
    {
      var outputAssemblies = outputAssembliesProvider.GetOutputAssembliesSync();
      return outputAssemblies != null && outputAssemblies.Count > 0;
    }
  }
}
