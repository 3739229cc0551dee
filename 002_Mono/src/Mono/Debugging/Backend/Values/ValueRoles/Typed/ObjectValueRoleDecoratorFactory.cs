/*
 * Wraps object roles in type-specific decorators chosen from injected creators. At construction,
 * each creator's declared relations are indexed by relation kind and full type name. Decorate
 * resolves a creator from the role's metadata type and lets it wrap the role. If the type is
 * unknown, no creator matches, or the creator returns null, the original role is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed;

[DebuggerSessionComponent]
public class ObjectValueRoleDecoratorFactory<TValue>
  where TValue : class
{
  private readonly RelationsManager myRelationsManager = new RelationsManager();

  public ObjectValueRoleDecoratorFactory(
    [NotNull] IEnumerable<IObjectValueRoleDecoratorCreator<TValue>> providers)
  {
    foreach (IObjectValueRoleDecoratorCreator<TValue> provider in providers)
      myRelationsManager.AddCreator(provider);
  }

  [NotNull]
  public IObjectValueRole<TValue> Decorate([NotNull] IObjectValueRole<TValue> role)
  {
    IMetadataTypeLite metadataTypeLite = role.ReifiedType?.MetadataType;
    if (metadataTypeLite == null)
      return role;
    IObjectValueRole<TValue> decoratedRole = GetCreatorForType(metadataTypeLite)?.Create(role);
    return decoratedRole ?? role;
  }

  [CanBeNull]
  private IObjectValueRoleDecoratorCreator<TValue> GetCreatorForType([NotNull] IMetadataTypeLite typeLite)
  {
    if (myRelationsManager.IsEmpty())
      return null;
    // Is-relations are checked first, walking from the type up through its base types by generic
    // definition name. The closest registered ancestor wins. For example, a closed
    // AsyncTaskMethodBuilder<int> matches the AsyncTaskMethodBuilder`1 entry.
    for (IMetadataTypeLite metadataTypeLite = typeLite; metadataTypeLite != null; metadataTypeLite = metadataTypeLite.BaseType)
    {
      string fullName = metadataTypeLite.GetGenericTypeDefinition().FullName;
      IObjectValueRoleDecoratorCreator<TValue> creator = myRelationsManager.GetCreator(fullName, RelationType.Is);
      if (creator != null)
        return creator;
    }
    // Implements-relations are consulted only after no Is match on the whole base chain. The first
    // matching interface, in ImplementedInterfaces order, wins.
    foreach (IMetadataTypeLite implementedInterface in typeLite.ImplementedInterfaces)
    {
      string fullName = implementedInterface.GetGenericTypeDefinition().FullName;
      IObjectValueRoleDecoratorCreator<TValue> creator = myRelationsManager.GetCreator(fullName, RelationType.Implements);
      if (creator != null)
        return creator;
    }
    return null;
  }

  private class RelationsManager
  {
    /// <summary>
    /// Outer key is the relation kind. Each inner map is keyed by full type name with ordinal
    /// comparison.
    /// </summary>
    private readonly Dictionary<RelationType, Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>>> myMap = new Dictionary<RelationType, Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>>>();

    public bool IsEmpty() => myMap.Count == 0;

    public void AddCreator([NotNull] IObjectValueRoleDecoratorCreator<TValue> decoratorCreator)
    {
      foreach (Relation relation in decoratorCreator.GetRelations())
        GetMapByRelation(relation.Type).Add(relation.Reference, decoratorCreator);
    }

    [CanBeNull]
    public IObjectValueRoleDecoratorCreator<TValue> GetCreator([NotNull] string name, RelationType relationType)
    {
      return GetMapByRelation(relationType).GetValueOrDefault(name);
    }

    [NotNull]
    private Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>> GetMapByRelation(
      RelationType relationType)
    {
      // Creates an empty inner map on first use, including during lookups for a kind no creator
      // registered.
      if (!myMap.ContainsKey(relationType))
        myMap.Add(relationType, new Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>>(StringComparer.Ordinal));
      return myMap[relationType];
    }
  }
}
