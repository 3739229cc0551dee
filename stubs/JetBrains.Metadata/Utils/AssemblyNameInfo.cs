// Replacement for JetBrains.Metadata's AssemblyNameInfo: an assembly name as a type name spells it.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Utils
{
  public class AssemblyNameInfo
  {
    public AssemblyNameInfo([NotNull] string fullName)
    {
      FullName = fullName;
    }

    /// <summary>
    /// E.g. "mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089".
    /// </summary>
    [NotNull]
    public string FullName { get; }

    /// <summary>
    /// The simple name, e.g. "mscorlib".
    /// </summary>
    [NotNull]
    public string Name => FullName.Split(',')[0].Trim();

    public override string ToString() => FullName;
  }
}
