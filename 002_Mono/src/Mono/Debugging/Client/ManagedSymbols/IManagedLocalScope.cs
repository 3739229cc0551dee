using System;
using JetBrains.Annotations;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// The scope of the local variable or argument.
  /// </summary>
  public interface IManagedLocalScope
  {
    /// <summary>
    /// Start IL index scope start.
    /// </summary>
    int StartOffset { get; }

    /// <summary>
    /// End IL index scope end.
    /// </summary>
    int EndOffset { get; }
    
    /// <summary>
    /// All children's scopes.
    /// </summary>
    [NotNull]
    IManagedLocalScope[] Children { get; }

    /// <summary>
    /// All local variables of the scope.
    /// </summary>
    [NotNull]
    IManagedLocalVariable[] LocalVariables { get; }

    /// <summary>
    /// Ref to method owned this scope. We can't handle case when we have not linked method to scope,
    /// it must have. Because of this here is not Nullable.
    /// </summary>
    [NotNull]
    IManagedSymbolMethod Method { get; }

    /// <summary>
    /// Parent scope or null in case of top level scope of method.
    /// </summary>
    [CanBeNull]
    IManagedLocalScope Parent { get; }
    
    /// <summary>
    /// Import scope of this local scope, or null when the symbols give none. It is kept apart from
    /// Parent, so walking up local scopes does not by itself walk up import scopes.
    /// </summary>
    [CanBeNull]
    IManagedImportScope ImportScope { get; }
  }

  /// <summary>
  /// Provide information for local variable or method argument.
  /// </summary>
  public interface IManagedLocalVariable
  {
    /// <summary>
    /// Name.
    /// </summary>
    [NotNull]
    string Name { get; }

    /// <summary>
    /// IL index of variable/method argument.
    /// </summary>
    int IlIndex { get; }
    
  }
}
