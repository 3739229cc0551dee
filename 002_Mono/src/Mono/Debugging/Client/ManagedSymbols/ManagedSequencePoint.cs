/*
 * Base for sequence point adapters: the getter-only virtual properties return defaults unless a
 * subclass overrides them, and ToString prints document path, offset and span on one line.
 */
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public abstract class ManagedSequencePoint : IManagedSequencePoint
  {
    public virtual int StartLine { get; }
    public virtual int EndLine { get; }
    public virtual int StartColumn { get; }
    public virtual int EndColumn { get; }
    public virtual int Offset { get; }
    public virtual bool IsHidden { get; }
    public virtual IManagedSymbolDocument Document { get; }

    public override string ToString()
    {
      return $"(DocumentPath = {Document.URL}, Offset = {Offset}, StartLine = {StartLine}, StartColumn = {StartColumn}, EndLine = {EndLine}, EndColumn = {EndColumn})";
    }
  }
}
