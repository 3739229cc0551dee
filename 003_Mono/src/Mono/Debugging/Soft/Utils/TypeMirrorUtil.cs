using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Utils
{
  public static class TypeMirrorUtil
  {
    /// <summary>
    /// The generic type definition of a generic type, and the type itself otherwise.
    /// </summary>
    [NotNull]
    public static TypeMirror GetGenericTypeDefinitionSafe([NotNull] this TypeMirror type)
    {
      return type.IsGenericType && !type.IsGenericTypeDefinition ? type.GetGenericTypeDefinition() : type;
    }

    /// <summary>
    /// A type the compiler made, such as a closure, an iterator or an async state machine: its
    /// name is one the language can't write.
    /// </summary>
    public static bool IsGeneratedType([NotNull] TypeMirror type)
    {
      return type.Name.IndexOf('<') >= 0;
    }

    /// <summary>
    /// Files the types the runtime has loaded from the source file of that name with their modules.
    /// </summary>
    public static void UpdateTypesForPath([NotNull] SoftDebuggerSession session, [NotNull] ShortName shortName)
    {
      foreach (var type in session.VirtualMachine.GetTypesForSourceFile(shortName.Name, false))
        session.AppDomainsManager.GetOrCreateModuleInfo(type.Module).AddType(type);
    }
  }
}
