/*
 * Base for wrappers around a well-known target type in one app domain. The constructor resolves
 * the type by full name and throws if it is missing. Static methods are then looked up once per
 * selector and cached. Each lookup is bound with its arguments into a callable that the caller
 * invokes later with a frame and options.
 */
using System.Collections.Generic;
using JetBrains.Util;
using MetadataLite.API;
using MetadataLite.API.Impl;
using MetadataLite.API.Selectors;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using TypeSystem.Marshallable;

namespace TypeSystem.KnownTypes
{
  public interface IKnownType<TValue> where TValue : class
  {
    IReifiedType<TValue> ReifiedType { get; }
    IDomainKnownTypes<TValue> DomainTypes { get; }
  }

  public class KnownTypeBase<TValue> : IKnownType<TValue> where TValue : class
  {
    public IDomainKnownTypes<TValue> DomainTypes { get; }
    /// <summary>
    /// Keyed by selector, so each static method is looked up at most once per wrapper instance.
    /// </summary>
    protected IDictionary<MethodSelector, IMetadataMethodLite> Cache { get; } = new Dictionary<MethodSelector, IMetadataMethodLite>();

    protected KnownTypeBase(string typeFqn, IDomainKnownTypes<TValue> domainTypes)
    {
      DomainTypes = domainTypes;
      // The cast throws InvalidCastException if the universe returns a reified type built for a
      // different value type.
      ReifiedType = (IReifiedType<TValue>) domainTypes.KnownTypes.TypeUniverse.GetReifiedTypeStrict(domainTypes.AppDomainId, typeFqn);
    }

    protected ICallable<TValue> GetSimpleArgs(MethodSelector selector, params TValue[] args)
    {
      var method = Cache.GetOrCreateValue(selector, s => ReifiedType.MetadataType.LookupStaticMethod(s, true));
      // GetSimpleArgs binds values already in the target, while Get binds marshallable values.
      return ValueMarshallers.ToCallable(method, ReifiedType, args);
    }

    protected ICallable<TValue> Get(MethodSelector selector, params IMarshallableValue<TValue>[] args)
    {
      var method = Cache.GetOrCreateValue(selector, s => ReifiedType.MetadataType.LookupStaticMethod(s, true));
      return ValueMarshallers.ToCallable(method, ReifiedType, args);
    }

    public IReifiedType<TValue> ReifiedType { get; }

  }
}
