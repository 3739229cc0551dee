/*
 * Immutable summary of one call stack element: a method metadata token, an IL offset and an
 * optional identifier.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Steppers;

public class CallStackElementShortInfo
{
  public uint MetadataToken { get; }
  public uint IlOffset { get; }
  [CanBeNull]
  public string Identifier { get; }


  public CallStackElementShortInfo(
    uint metadataToken,
    uint ilOffset,
    [CanBeNull] string identifier
  )
  {
    MetadataToken = metadataToken;
    IlOffset = ilOffset;
    Identifier = identifier;
  }


  public override string ToString()
  {
    // String interpolation used in trace messages goes through this; a null Identifier prints as
    // an empty name.
    return $"Token: {MetadataToken}, Offset: {IlOffset}, Name: {Identifier}";
  }
}
