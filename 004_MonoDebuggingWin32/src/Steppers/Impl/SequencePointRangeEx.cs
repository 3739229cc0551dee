/*
 * Copies a sequence point range's start and end IL offsets into a step range struct of the
 * debugging API, one field each.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  public static class SequencePointRangeEx
  {
    public static COR_DEBUG_STEP_RANGE ToCorStepRange(this SequencePointRange range) =>
      new COR_DEBUG_STEP_RANGE { startOffset = range.StartOffset, endOffset = range.EndOffset };
  }
}
