// Replacement for JetBrains.Metadata's parameter: a method parameter's name and type.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataParameter : IMetadataParameter
  {
    internal MetadataParameter(string name, IMetadataType type)
    {
      Name = name;
      Type = type;
    }

    public string Name { get; }
    public IMetadataType Type { get; }
    public override string ToString() => $"{Type} {Name}";
  }
}
