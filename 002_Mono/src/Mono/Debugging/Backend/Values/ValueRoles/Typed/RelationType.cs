namespace Mono.Debugging.Backend.Values.ValueRoles.Typed;

/// <summary>
/// How a type relates to the type a Relation names: it is that type, or it implements it.
/// </summary>
public enum RelationType
{
  Is,
  Implements
}
