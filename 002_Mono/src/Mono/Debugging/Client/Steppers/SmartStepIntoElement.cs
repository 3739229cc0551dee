using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// One call on a line that smart step into can enter: the called method and the IL offset of the call.
  /// </summary>
  public class SmartStepIntoElement
  {
    public SmartStepIntoElement(uint metadataToken, [NotNull] string methodName, int offset)
    {
      MetadataToken = metadataToken;
      MethodName = methodName;
      Offset = offset;
      Presentation = methodName;
    }

    public uint MetadataToken { get; }

    [NotNull]
    public string MethodName { get; }

    public int Offset { get; }

    /// <summary>
    /// The name the source calls the method by, when it differs from the metadata name.
    /// </summary>
    [CanBeNull]
    public string SourceName { get; set; }

    /// <summary>
    /// What the IDE shows for the call: the method's owner and name, or the call's text in the source.
    /// </summary>
    [NotNull]
    public string Presentation { get; set; }

    [CanBeNull]
    public string ExpressionText { get; set; }

    public int DocumentStartOffset { get; set; } = -1;

    public int DocumentEndOffset { get; set; } = -1;

    /// <summary>
    /// The called method is hidden from the debugger by its attributes or by a provider.
    /// </summary>
    public bool IsDebuggerHidden { get; private set; }

    [NotNull]
    public static SmartStepIntoElement FromMethodSpecification([NotNull] MethodSpecification method, int offset,
      [NotNull] IEnumerable<IAdditionalDebuggerHiddenProvider> debuggerHiddenProviders)
    {
      return new SmartStepIntoElement(method.Method.Token.Value, method.Method.Name, offset)
      {
        Presentation = $"{method.OwnerType.Type.Name}.{method.Method.Name}",
        IsDebuggerHidden = method.IsDebuggerHidden() || debuggerHiddenProviders.Any(provider => provider.IsDebuggerHidden(method))
      };
    }

    public override string ToString() => $"{MethodName} at {Offset}";
  }
}
