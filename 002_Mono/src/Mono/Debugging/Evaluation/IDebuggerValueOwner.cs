using JetBrains.Annotations;

using Mono.Debugging.Backend;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Represent debugger value wrapper.
  /// </summary>
  /// <typeparam name="TValue">Some debugger value type.</typeparam>
  public interface IDebuggerValueOwner<TValue> : IDebuggerHierarchicalObject
  {
    /// <summary>
    /// Evaluated value.
    /// </summary>
    TValue Value { get; set; }
  }
}
