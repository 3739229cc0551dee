using JetBrains.Annotations;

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
    }

    public uint MetadataToken { get; }

    [NotNull]
    public string MethodName { get; }

    public int Offset { get; }

    public override string ToString() => $"{MethodName} at {Offset}";
  }
}
