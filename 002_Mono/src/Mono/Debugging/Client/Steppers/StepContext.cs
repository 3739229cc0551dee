using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Contains state necessary for stepping
  /// </summary>
  public abstract class StepContext<TThread> where TThread : class
  {
    /// <summary>
    /// </summary>
    /// <param name="thread">Thread, stepping</param>
    /// <param name="methodToken">Method metadata token, where the debugger is stopped now</param>
    /// <param name="method">Method symbol, where the debugger is stopped now</param>
    /// <param name="sequencePointRange">Range of sequence points that share the same value of the current IL offset</param>
    /// <param name="currentIlOffset">Current IL offset, where the debugger is stopped now</param>
    /// <param name="threadId">Thread id, we can not use Threads property, because TThread is not IThread</param>
    protected StepContext(
      [NotNull] TThread thread,
      uint methodToken,
      [CanBeNull] IManagedSymbolMethod method,
      SequencePointRange? sequencePointRange,
      uint currentIlOffset,
      long threadId)
    {
      Thread = thread;
      SequencePointRange = sequencePointRange;
      MethodToken = methodToken;
      Method = method;
      CurrentIlOffset = currentIlOffset;
      ThreadId = threadId;
    }

    /// <summary>
    /// Thread, stepping
    /// </summary>
    [NotNull]
    public TThread Thread { get; }

    /// <summary>
    /// Range of sequence points that share the same value of the current IL offset, null if source code is not available.
    /// </summary>
    public SequencePointRange? SequencePointRange { get; }

    /// <summary>
    /// Method metadata token, where the debugger is stopped now
    /// </summary>
    public uint MethodToken { get; }

    /// <summary>
    /// Method symbol, where the debugger is stopped now, null if source code is not available.
    /// </summary>
    [CanBeNull]
    public IManagedSymbolMethod Method { get; }

    /// <summary>
    /// Current IL offset, where the debugger is stopped now
    /// </summary>
    public uint CurrentIlOffset { get; }

    /// <summary>
    /// Thread id, we can not use Threads property, because TThread is not IThread
    /// </summary>
    public long ThreadId { get; }

    /// <summary>
    /// Language of the current method, null if source code is not available.
    /// </summary>
    public Guid? Language => Method?.GetCurrentSequencePoint(CurrentIlOffset)?.Document.LanguageId;
  }

  /// <summary>
  /// Helpers for computing the source range a stepping thread is currently in.
  /// </summary>
  public static class StepContextUtils
  {
    const uint LastSequencePointEndOffset = uint.MaxValue;

    /// <summary>
    /// Special case is the final sequence point with <see cref="LastSequencePointEndOffset"/>,
    /// since next il offset, where debugger may actually stop, is undefined.
    /// It points to the final of the current method, but it may catch allow sequence points from another method. 
    /// 
    /// <c>Range (previousSequencePointOffset, [nextSequencePointOffset):</c> <br />
    /// If we stop on the final snippet of code of method A and method A is called from method B, 
    /// <c>nextSequencePointOffset</c> will be an offset of sequence point of method B. 
    /// So it is important to deny step over if il offset exceeds the current method range.
    /// </summary>
    /// <param name="method">The method that contains the current IL offset</param>
    /// <param name="currentIlOffset">Current IL offset, where the debugger is stopped now</param>
    /// <returns>Range of sequence points that share the same value of the current IL offset, null if source code is not available. </returns>
    public static SequencePointRange? GetSequencePointRange([CanBeNull] IManagedSymbolMethod method, uint currentIlOffset)
    {
      // No symbols means no source range, so callers treat the position as having no source.
      if (method == null)
        return null;

      // Sequence points are assumed sorted by ascending offset; the first one past the current
      // offset closes the range.
      SequencePointRange? result = null;
      IReadOnlyList<IManagedSequencePoint> sequencePoints = method.SequencePoints;
      for (var i = 0; i < sequencePoints.Count; i++)
      {
        // A point exactly at the current offset belongs to the current range, so only a strictly
        // greater offset ends it.
        if (sequencePoints[i].Offset <= currentIlOffset)
          continue;
        // Example: points at 0, 10, 25 and offset 12 give the range [10, 25). Before the first
        // point the start falls back to 0.
        result = new SequencePointRange
        {
          StartOffset = (uint)(i == 0 ? 0 : sequencePoints[i - 1].Offset),
          EndOffset = (uint)sequencePoints[i].Offset
        };
        break;
      }

      // The offset is at or past the last point, so the range runs open-ended to the method end.
      // With no sequence points at all the result stays null.
      if (result == null && sequencePoints.Count > 0)
      {
        result = new SequencePointRange
        {
          StartOffset = (uint)sequencePoints[sequencePoints.Count - 1].Offset,
          EndOffset = LastSequencePointEndOffset
        };
      }
      return result;
    }
  }
}
