/*
 * Role for a void value that carries only its reified type.
 */
using TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles;

public class VoidValueRole : IValueRole
{
  public VoidValueRole(IReifiedType reifiedType) => ReifiedType = reifiedType;

  public IReifiedType ReifiedType { get; }
}
