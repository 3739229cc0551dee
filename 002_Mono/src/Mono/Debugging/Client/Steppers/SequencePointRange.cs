/*
 * Pair of IL offsets bounding one sequence point, compared by value.
 */
namespace Mono.Debugging.Client.Steppers;

public record struct SequencePointRange(
  uint StartOffset,
  uint EndOffset
);
