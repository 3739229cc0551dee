/*
 * Extension methods that derive evaluation contexts with changed options, a cancellation token or
 * format specifiers, and read back a numeric format specifier. Most of them copy the context
 * through Clone, which memberwise-copies it and then calls CopyFrom, so the caller's context keeps
 * its own settings. The option helpers all go through WithModifiedOptions, which clones the
 * options with the requested change and hands them to WithOptions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Evaluation
{
  public static class EvaluationContextEx
  {
    public static TContext WithOptions<TContext>([NotNull] this TContext context, [CanBeNull] IEvaluationOptions options) where TContext : EvaluationContext
    {
      // A null or identical options object needs no copy, so the same context instance comes back;
      // callers must not assume they get a fresh object.
      if ((options == null) || (context.Options == options))
        return context;
      var result = context.Clone();
      result.Options = options;
      return result;
    }

    [NotNull]
    public static TContext WithModifiedOptions<TContext>([NotNull] this TContext context, [NotNull] Action<IMutableEvaluationOptions> optionsModificator)
          where TContext : EvaluationContext
    {
      if (context.Options == null)
        throw new InvalidOperationException("context.Options is null");

      return context.WithOptions(context.Options.CloneWith(optionsModificator));
    }

    [NotNull]
    public static TContext WithAllowedInvokes<TContext>([NotNull] this TContext context) where TContext : EvaluationContext
    {
      return context.WithModifiedOptions(options => options.AllowTargetInvoke = true);
    }

    [NotNull]
    public static TContext WithAllowedInvokesWithRunAllThreads<TContext>([NotNull] this TContext context) where TContext : EvaluationContext
    {
      return context.WithModifiedOptions(options =>
      {
        options.AllowTargetInvoke = true;
        options.AllowInvokeWithCrossThreadDependency = true;
      });
    }
    
    public static TContext WithTimeout<TContext>([NotNull] this TContext context, int timeoutMs) where TContext : EvaluationContext
    {
      return context.WithModifiedOptions(options => options.EvaluationTimeout = timeoutMs);
    }

    [NotNull]
    public static TContext WithCancellationToken<TContext>([NotNull] this TContext context, CancellationToken token) where TContext : EvaluationContext
    {
      if (context == null)
        throw new ArgumentNullException("context");

      // Unlike the option helpers, this always copies, even when the token is unchanged.
      var result = context.Clone();
      result.CancellationToken = token;
      return result;
    }

    /// <summary>
    ///   Create a copy of the EvaluationContext, that can be modified
    /// </summary>
    [NotNull, Pure]
    public static TContext Clone<TContext>([NotNull] this TContext context) where TContext : EvaluationContext
    {
      var result = (TContext)context.MemberwiseClone();
      result.CopyFrom(context);
      return result;
    }

    [NotNull]
    public static TContext WithAllowedCrossThreadDependency<TContext>([NotNull] this TContext context, bool allowed = true) where TContext : EvaluationContext
    {
      return context.WithModifiedOptions(options => options.AllowInvokeWithCrossThreadDependency = allowed);
    }

    [NotNull]
    public static TContext WithFormatSpecifiers<TContext>([NotNull] this TContext context, [NotNull] IEnumerable<string> formatSpecifiers) where TContext : EvaluationContext
    {
      // Unlike the other With methods, this sets the specifiers on the given context itself and
      // returns that same instance; duplicate specifiers collapse in the set.
      context.FormatSpecifiers = new HashSet<string>(formatSpecifiers);
      return context;
    }

    public static bool GetElementCountFormat([NotNull] this EvaluationContext ctx, out int count)
    {
      count = 0;
      ISet<string> set = ctx.FormatSpecifiers;
      if (set == null)
        return false;
      // Returns the first specifier that parses as an integer, e.g. {"x", "10"} gives count 10.
      // Set order decides which one wins when several are numeric, and a failed TryParse leaves
      // count at 0 for the false result.
      foreach (string s in set)
      {
        if (int.TryParse(s, out count))
          return true;
      }
      return false;
    }
  }
}
