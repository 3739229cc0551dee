/*
 * Value-equal record of method token, sequence point range and stack depth.
 */
namespace Mono.Debugging.Client.Steppers;

public record SequencePointState(
  uint MethodToken,
  SequencePointRange SequencePointRange,
  int CallStackFrameCount
);
