/*
 * Wraps the debugging helper type in the debuggee; construction resolves it by its shared type
 * name and throws if that domain does not have it.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using MetadataLite.API;
using MetadataLite.API.Selectors;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using DebuggingHelp;
using TypeSystem.KnownTypes.Predefined;
using TypeSystem.Marshallable;

namespace TypeSystem.KnownTypes.Predefined
{
  public class TargetDebuggingHelperType<TValue>: KnownTypeBase<TValue> where TValue: class
  {
    internal TargetDebuggingHelperType(IDomainKnownTypes<TValue> domainTypes) : base(DebuggingHelpTypeNames.TargetDebuggingHelperType, domainTypes)
    {
    }


  }
}
