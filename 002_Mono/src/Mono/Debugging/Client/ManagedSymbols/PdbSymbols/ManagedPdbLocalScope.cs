/*
 * Wraps a PDB local scope as an IManagedLocalScope. Offsets pass straight through. Child scopes,
 * local variables, the owning method, the parent and the import scope are each built on first
 * access and then cached in a field. Every wrapper created here shares the same internal reader.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbLocalScope : IManagedLocalScope
  {
    private readonly IManagedPdbSymbolReaderInternal myInternalReader;
    private readonly LocalScope myLocalScope;

    private IManagedLocalVariable[] myLocalVariables;
    private IManagedLocalScope[] myChildren;
    private IManagedSymbolMethod myMethod;

    private IManagedLocalScope myParent;

    private IManagedImportScope myImportScope;

    public ManagedPdbLocalScope([NotNull] LocalScope localScope, [NotNull] IManagedPdbSymbolReaderInternal internalReader)
    {
      myInternalReader = internalReader;
      myLocalScope = localScope;
    }

    public int StartOffset => myLocalScope.StartOffset;

    public int EndOffset => myLocalScope.EndOffset;

    /// <summary>
    /// Children keep the order SortedChildScopes gives. The array is built once, so later reads
    /// return that same array.
    /// </summary>
    public IManagedLocalScope[] Children => myChildren ?? (myChildren = myLocalScope.SortedChildScopes.Select(scope => (IManagedLocalScope) new ManagedPdbLocalScope(scope, myInternalReader)).ToArray());

    public IManagedLocalVariable[] LocalVariables => myLocalVariables ?? (myLocalVariables = myLocalScope.LocalVariables.Select(variable => (IManagedLocalVariable) new ManagedPdbLocalVariable(variable)).ToArray());

    public IManagedSymbolMethod Method => myMethod ?? (myMethod = new ManagedPdbSymbolMethod(myLocalScope.Method, myInternalReader));

    public IManagedLocalScope Parent
    {
      get
      {
        var parent = myLocalScope.Parent;
        // A null underlying parent returns null without touching the cache. The parent wrapper is
        // a new object, distinct from any wrapper whose Children produced this scope, so the two
        // are not reference-equal.
        return parent == null ? null : myParent ?? (myParent = new ManagedPdbLocalScope(parent, myInternalReader));
      }
    }

    public IManagedImportScope ImportScope
    {
      get
      {
        var scope = myLocalScope.ImportScope;
        // The import scope also receives the reader's Type. It is created once, and only when the
        // underlying scope has one.
        return scope == null ? null : myImportScope ?? (myImportScope = new ManagedPdbImportScope(scope, myInternalReader, myInternalReader.Type));
      }
    }
  }
}
