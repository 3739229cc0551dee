using JetBrains.Annotations;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Sequence point.
  /// </summary>
  public interface IManagedSequencePoint
  {
    /// <summary>
    /// Inclusive.
    /// </summary>
    int StartLine { get; }
    
    /// <summary>
    /// Inclusive.
    /// </summary>
    int EndLine { get; }  
    
    /// <summary>
    /// Inclusive.
    /// </summary>
    int StartColumn { get; }
    
    /// <summary>
    /// Exclusive.
    /// </summary>
    int EndColumn { get; }
    
    /// <summary>
    /// Offset from beggining of IL in method.
    /// </summary>
    int Offset { get; }
    
    /// <summary>
    /// If true, debugger should not stop here.
    /// </summary>
    bool IsHidden { get; }

    /// <summary>
    /// Document owner.
    /// </summary>
    [NotNull]
    IManagedSymbolDocument Document { get; }
  }
}
