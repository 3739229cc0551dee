using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Supplies extra locals for evaluation that have no slot in the method, each already carrying
  /// its value.
  /// </summary>
  public interface IAdditionalValuesProvider<in TContext, TType, TValue>
  {
    /// <summary>
    /// Returns symbols for non-existing locals placed in 'AdditionalLocal' scope. 
    /// </summary>
    /// <param name="ctx">Debugger evaluation context.</param>
    AdditionalLocal<TValue>[] GetAdditionalLocals(TContext ctx);
  }
}
