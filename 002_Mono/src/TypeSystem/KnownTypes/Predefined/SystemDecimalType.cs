/*
 * Wraps System.Decimal in one app domain and adds nothing beyond the type lookup.
 */
using MetadataLite.API.Selectors;


namespace TypeSystem.KnownTypes.Predefined
{
  public class SystemDecimalType<TValue> : KnownTypeBase<TValue> where TValue : class
  {
    internal SystemDecimalType(IDomainKnownTypes<TValue> domainTypes) : base("System.Decimal", domainTypes)
    {
    }
  }
}
