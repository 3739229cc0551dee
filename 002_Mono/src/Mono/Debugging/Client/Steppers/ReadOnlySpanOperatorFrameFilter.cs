using System;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.Steppers;

/// <summary>
/// Implicit operators for ReadOnlySpan&lt;T&gt; can throw exception during stepping.
/// That's why we want to filter out frame from call stack with this operator.
/// </summary>
[DebuggerSessionComponent]
public class ReadOnlySpanOperatorFrameFilter : IFrameFilter
{
  /// <summary>
  /// Uses the metadata short name with the generic arity suffix, so it matches ReadOnlySpan of any
  /// element type.
  /// </summary>
  private const string ReadOnlySpanTypeShortName = "ReadOnlySpan`1";
  private const string ReadOnlySpanOperatorName = "op_Implicit";

  public bool SkipFrame(IStackFrame frame)
  {
    var lite = frame.GetMetadataMethodLite();
    // Frames without method metadata are never skipped.
    if (lite == null)
      return false;

    return lite.Name == ReadOnlySpanOperatorName && lite.DeclaringType.ShortName == ReadOnlySpanTypeShortName;
  }
}
