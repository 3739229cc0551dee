// Replacement for JetBrains.Metadata's LocalScope: an IL range of a method with the locals in scope
// there.
using System.Collections.Generic;
using JetBrains.Annotations;

namespace JetBrains.Metadata.Debug
{
  public class LocalScope
  {
    private readonly List<LocalScope> myChildScopes = new List<LocalScope>();

    public LocalScope([NotNull] DebugMethod method, [CanBeNull] LocalScope parent, int startOffset, int endOffset,
                      [NotNull] IReadOnlyList<DebugLocalVariable> localVariables, [CanBeNull] ImportScope importScope)
    {
      Method = method;
      Parent = parent;
      StartOffset = startOffset;
      EndOffset = endOffset;
      LocalVariables = localVariables;
      ImportScope = importScope;
      parent?.myChildScopes.Add(this);
    }

    [NotNull]
    public DebugMethod Method { get; }

    [CanBeNull]
    public LocalScope Parent { get; }

    public int StartOffset { get; }

    /// <summary>
    /// Exclusive.
    /// </summary>
    public int EndOffset { get; }

    /// <summary>
    /// The scopes directly inside this one, in the order of their start offsets.
    /// </summary>
    [NotNull]
    public IReadOnlyList<LocalScope> SortedChildScopes => myChildScopes;

    [NotNull]
    public IReadOnlyList<DebugLocalVariable> LocalVariables { get; }

    [CanBeNull]
    public ImportScope ImportScope { get; }
  }
}
