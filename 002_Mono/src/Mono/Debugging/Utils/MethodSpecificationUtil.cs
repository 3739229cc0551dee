using System.Diagnostics;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// What the debugger attributes and compiler attributes of a method say for stepping.
  /// </summary>
  public static class MethodSpecificationUtil
  {
    public static bool IsDebuggerHidden([CanBeNull] this MethodSpecification method) =>
      method != null && method.Method.HasAttributeOfTypes(typeof(DebuggerHiddenAttribute));

    /// <summary>
    /// The method or its type is marked to be stepped through.
    /// </summary>
    public static bool ShouldStepThrough([CanBeNull] this MethodSpecification method) =>
      method != null && (method.Method.HasAttributeOfTypes(typeof(DebuggerStepThroughAttribute)) ||
                         method.Method.DeclaringType.HasAttributeOfTypes(typeof(DebuggerStepThroughAttribute)));

    /// <summary>
    /// The method or its type is compiler-generated.
    /// </summary>
    public static bool IsCompilerGenerated([CanBeNull] this MethodSpecification method) =>
      method != null && (method.Method.HasAttributeOfTypes(typeof(CompilerGeneratedAttribute)) ||
                         method.Method.DeclaringType.HasAttributeOfTypes(typeof(CompilerGeneratedAttribute)));

    /// <summary>
    /// A property accessor or an operator: a special-name get_, set_ or op_ method.
    /// </summary>
    public static bool IsPropertyOrOperatorMethod([CanBeNull] this MethodSpecification method) =>
      method != null && method.Method.IsSpecialName &&
      (method.Method.Name.StartsWith("get_") || method.Method.Name.StartsWith("set_") || method.Method.Name.StartsWith("op_"));
  }
}
