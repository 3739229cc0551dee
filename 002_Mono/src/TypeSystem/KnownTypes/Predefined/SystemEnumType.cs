/*
 * Wraps System.Enum in one app domain, resolving the type at construction and adding no methods.
 */
using MetadataLite.API.Selectors;
using TypeSystem.KnownTypes;

namespace TypeSystem.KnownTypes.Predefined
{
  public class SystemEnumType<TValue> : KnownTypeBase<TValue> where TValue : class
  {
    internal SystemEnumType(IDomainKnownTypes<TValue> domainTypes) : base("System.Enum", domainTypes)
    {
    }
  }
}
