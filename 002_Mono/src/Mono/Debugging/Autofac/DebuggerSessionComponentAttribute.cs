using System;
using System.Linq;
using JetBrains.Annotations;

namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Marks a class that the session container makes, once per session. Each type argument is either a
  /// DebuggerType, naming a kind of debugger the class serves, or a service the class is exposed as.
  /// With no DebuggerType the class serves every debugger; with no service it is exposed as itself and
  /// as each interface it implements that is not a HiddenService.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class DebuggerSessionComponentAttribute : Attribute
  {
    public DebuggerSessionComponentAttribute(params Type[] types)
    {
      DebuggerTypes = types.Where(t => typeof(DebuggerType).IsAssignableFrom(t)).ToArray();
      Services = types.Where(t => !typeof(DebuggerType).IsAssignableFrom(t)).ToArray();
    }

    [NotNull] public Type[] DebuggerTypes { get; }

    [NotNull] public Type[] Services { get; }
  }
}
