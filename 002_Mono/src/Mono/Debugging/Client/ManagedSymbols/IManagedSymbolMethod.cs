using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Provide API to extract debug information of managed method.
  /// </summary>
  public interface IManagedSymbolMethod
  {
    /// <summary>
    /// Index in MethodDebugInformation table.
    /// </summary>
    uint Token { get; }
    
    /// <summary>
    /// Token to kickoff method. If await performed only inside one method then this property is NULL.
    /// </summary>
    [CanBeNull]
    UInt32? KickoffMethod { get; }
    
    /// <summary>
    /// Documents containing all sequence points of method.
    /// </summary>
    [NotNull]
    IManagedSymbolDocument[] Documents { get; }
    
    /// <summary>
    /// All sequence points in method.
    /// </summary>
    [NotNull]
    IManagedSequencePoint[] SequencePoints { get; }
    
    /// <summary>
    /// Root scope for method.
    /// </summary>
    [NotNull]
    IManagedLocalScope RootScope { get; }
    
    /// <summary>
    /// Type containing information about hoisted variables. May present only in Async Methods and in Lambdas. 
    /// </summary>
    [CanBeNull]
    StateMachineHoistedLocalScopesData StateMachineHoistedLocalScopes { get; }
    
    /// <summary>
    /// Type containing information about steps in async methods. May present only in Async Methods.
    /// </summary>
    [CanBeNull]
    AsyncMethodSteppingInformationData AsyncMethodSteppingInformation { get; }
  }
}
