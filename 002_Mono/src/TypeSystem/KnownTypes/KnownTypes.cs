/*
 * Session-wide component with injected dependencies that hands out one DomainKnownTypes per app
 * domain id. Each set is created on first request and kept for later calls.
 */
using System.Collections.Generic;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using MetadataLite.Services;

namespace TypeSystem.KnownTypes
{
  [DebuggerSessionComponent]
  public class KnownTypes<TValue> : IKnownTypes<TValue> where TValue : class
  {

    [Injected]
    public ITypeUniverse TypeUniverse { get; protected internal set; }

    [Injected]
    public IValueFactory<TValue> ValueFactory { get; protected internal set; }

    [Injected]
    public IMetadataLiteInvocator<TValue> Invocator { get; protected internal set; }

    [Injected]
    public IValueRoleFactory<TValue> RoleFactory { get; protected internal set; }

    /// <summary>
    /// Entries are never removed, so each domain's lazily built wrappers live as long as this
    /// component does.
    /// </summary>
    readonly IDictionary<ulong, IDomainKnownTypes<TValue>> myDomainKnownTypes = new Dictionary<ulong, IDomainKnownTypes<TValue>>();

    public IDomainKnownTypes<TValue> ForDomain(ulong appDomainId)
    {
      return myDomainKnownTypes.GetOrCreateValue(appDomainId, id => new DomainKnownTypes<TValue>(id, this));
    }
  }
}
