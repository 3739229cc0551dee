using System;
using JetBrains.Annotations;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// The file name of a source path without its folders, by which the runtime files a type's sources.
  /// </summary>
  public sealed class ShortName : IEquatable<ShortName>
  {
    public ShortName([NotNull] string path)
    {
      // Symbols written on Windows keep backslashes, which this OS doesn't take as separators.
      Name = System.IO.Path.GetFileName(path.Replace('\\', '/'));
    }

    [NotNull]
    public string Name { get; }

    public bool Equals(ShortName other) => other != null && Name == other.Name;

    public override bool Equals(object obj) => Equals(obj as ShortName);

    public override int GetHashCode() => Name.GetHashCode();

    public override string ToString() => Name;
  }
}
