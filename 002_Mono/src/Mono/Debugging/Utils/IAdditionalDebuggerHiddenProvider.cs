using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Says that a method is hidden from the debugger for a reason other than its attributes.
  /// </summary>
  public interface IAdditionalDebuggerHiddenProvider
  {
    bool IsDebuggerHidden([NotNull] MethodSpecification method);
  }
}
