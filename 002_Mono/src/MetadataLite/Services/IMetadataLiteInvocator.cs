/*
 * Declares a generic call into the debuggee. It calls a method on a constructed type, with method
 * type arguments, an optional receiver and argument values, and it runs in a stack frame under
 * fetch options.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using MetadataLite.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace MetadataLite.Services
{
  [SuppressMessage("ReSharper", "ReviewNamingConventions")]
  public interface IMetadataLiteInvocator<TValue>
  {
    TValue CallMethod(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite constructedType, IMetadataMethodLite method, IMetadataTypeLite[] methodTypeArguments, [CanBeNull]TValue thisObject, params TValue[] arguments);
  }
}
