/*
 * Builds the session's container with Autofac. Component classes are found by scanning the loaded
 * assemblies for the component attribute. Each is registered as a single instance, and its
 * Injected properties are filled from the container when it is activated. A shared logger, the
 * eternal lifetime and the host's objects are registered alongside them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using global::Autofac;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Builds the container of one debugger session: every DebuggerSessionComponent class of the loaded
  /// assemblies that serves the given debugger type, each made once, with its Injected properties
  /// set. The host's own services are handed in as instances and are exposed as their interfaces.
  /// </summary>
  public static class DebuggerSessionContainer
  {
    [NotNull]
    public static IContainer Build([NotNull] DebuggerType debuggerType, [NotNull] params object[] hostServices)
    {
      var builder = new ContainerBuilder();
      // A single logger, named after the concrete debugger type's class, is shared by every
      // component that asks for ILogger.
      builder.Register(_ => Logger.GetLogger(debuggerType.GetType().Name)).As<ILogger>().SingleInstance();
      // Lets components resolve a Lifetime; the one they get is the eternal lifetime.
      builder.RegisterInstance(Lifetime.Eternal);
      foreach (var component in GetComponentTypes(debuggerType))
      {
        var attribute = component.GetCustomAttribute<DebuggerSessionComponentAttribute>();
        // An explicit service list in the attribute wins. Otherwise the class is exposed as itself
        // and as every interface it implements that is not marked with HiddenServiceAttribute.
        var services = attribute.Services.Length > 0
          ? attribute.Services
          : component.GetInterfaces().Where(i => !i.IsDefined(typeof(HiddenServiceAttribute))).Append(component);
        // An open generic can only be exposed as open services, so closed services are dropped and
        // the rest become their generic definitions.
        if (component.IsGenericTypeDefinition)
          builder.RegisterGeneric(component).As(services.Where(s => s.ContainsGenericParameters).Select(s => s.GetGenericTypeDefinition()).ToArray())
            .SingleInstance().OnActivated(e => InjectProperties(e.Context, e.Instance));
        else
          builder.RegisterType(component).As(services.ToArray())
            .SingleInstance().OnActivated(e => InjectProperties(e.Context, e.Instance));
      }
      // Host objects are registered after the components. Autofac resolves a service to its last
      // registration by default, so a host object overrides a component that offers the same
      // interface.
      foreach (var service in hostServices)
        builder.RegisterInstance(service).As(service.GetType().GetInterfaces().Append(service.GetType()).ToArray());
      return builder.Build();
    }

    private static IEnumerable<Type> GetComponentTypes(DebuggerType debuggerType)
    {
      // The search covers the core assembly, every loaded assembly that references it by name, and
      // the debugger type's own assembly, each only once.
      var core = typeof(DebuggerType).Assembly;
      var assemblies = AppDomain.CurrentDomain.GetAssemblies()
        .Where(a => a == core || a.GetReferencedAssemblies().Any(r => r.Name == core.GetName().Name))
        .Append(debuggerType.GetType().Assembly)
        .Distinct();
      foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
      {
        var attribute = type.GetCustomAttribute<DebuggerSessionComponentAttribute>();
        // Abstract types, interfaces among them, cannot be made, so they are skipped.
        if (attribute == null || type.IsAbstract)
          continue;
        // An empty DebuggerTypes list means every debugger. Otherwise the concrete debugger type
        // must be listed exactly; a base type of it does not match.
        if (attribute.DebuggerTypes.Length == 0 || attribute.DebuggerTypes.Contains(debuggerType.GetType()))
          yield return type;
      }
    }

    /// <summary>
    /// Runs on activation, after the constructor, so a constructor never sees its Injected
    /// properties set. Each class in the hierarchy is searched with DeclaredOnly, which reaches
    /// private properties of base classes. A property type that is not registered makes Resolve
    /// throw.
    /// </summary>
    private static void InjectProperties(IComponentContext context, object instance)
    {
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      for (var type = instance.GetType(); type != null; type = type.BaseType)
      {
        foreach (var property in type.GetProperties(flags | BindingFlags.DeclaredOnly))
        {
          if (property.IsDefined(typeof(InjectedAttribute)))
            property.SetValue(instance, context.Resolve(property.PropertyType));
        }
      }
    }
  }
}
