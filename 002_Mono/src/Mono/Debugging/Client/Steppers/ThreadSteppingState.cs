/*
 * Whether a step is a step-into, and its starting sequence point, which may be null.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Steppers;

public record ThreadSteppingState(
  [CanBeNull] SequencePointState? InitialSequencePointState,
  bool IsInto
);
