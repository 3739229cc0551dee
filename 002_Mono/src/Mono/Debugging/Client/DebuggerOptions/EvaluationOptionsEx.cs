using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.DebuggerOptions
{
  public static class EvaluationOptionsEx
  {
    /// <summary>
    /// A changed copy of the options; evaluation is kept out of the build.
    /// </summary>
    public static IMutableEvaluationOptions MutableCloneWith(this IEvaluationOptions options,
      [NotNull] Action<IMutableEvaluationOptions> modifier)
    {
      throw new NotSupportedException();
    }
  }
}
