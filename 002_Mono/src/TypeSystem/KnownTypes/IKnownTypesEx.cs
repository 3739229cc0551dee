/*
 * Maps a stack frame to the known-types set of the app domain it runs in, using the frame's app
 * domain id.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using MetadataLite.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using TypeSystem.KnownTypes.Predefined;
using TypeSystem.Marshallable;

namespace TypeSystem.KnownTypes
{
  public static class IKnownTypesEx
  {
    public static IDomainKnownTypes<TValue> ForFrame<TValue>(this IKnownTypes<TValue> knownTypes, IStackFrame frame) where TValue : class
    {
      return knownTypes.ForDomain(frame.GetAppDomainId());
    }
  }
}
