/*
 * Formats a value as a string in a stack frame under presentation options, with cancellation, and
 * sets the out flags error and newSynthetic.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using MetadataLite.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.Render.Primitives;
using Mono.Debugging.Client.Values.TypeSystem;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.Values
{
  public interface IImmediateFormatter
  {
    string Format(IValue value, IStackFrame stackFrame, IPresentationOptions options, CancellationToken cancellationToken, out bool error, out bool newSynthetic);
  }
}
