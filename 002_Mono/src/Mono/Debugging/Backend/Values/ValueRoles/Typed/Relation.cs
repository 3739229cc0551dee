/*
 * Pairs a relation kind with a full type name. Decorator creators declare these, and the factory
 * uses them to index creators.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed;

public record Relation(
  RelationType Type,
  [NotNull] string Reference)
{
  [NotNull]
  public static Relation Is([NotNull] string reference)
  {
    return new Relation(RelationType.Is, reference);
  }

  [NotNull]
  public static Relation Implements([NotNull] string reference)
  {
    return new Relation(RelationType.Implements, reference);
  }
}
