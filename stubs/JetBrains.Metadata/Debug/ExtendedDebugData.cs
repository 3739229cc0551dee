// Replacement for JetBrains.Metadata's ExtendedDebugData: debug data with the module it belongs to and
// where it came from.
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug
{
  public class ExtendedDebugData
  {
    /// <summary>
    /// Equal when they carry the same data object for the same module and origin.
    /// </summary>
    [NotNull]
    public static readonly IEqualityComparer<ExtendedDebugData> EqualityComparer = new Comparer();

    public ExtendedDebugData([NotNull] DebugData debugData, DebugDataOrigin origin, Guid mvid, [NotNull] FileSystemPath assemblyPath)
    {
      DebugData = debugData;
      Origin = origin;
      Mvid = mvid;
      AssemblyPath = assemblyPath;
    }

    [NotNull]
    public DebugData DebugData { get; }

    public DebugDataOrigin Origin { get; }

    public Guid Mvid { get; }

    [NotNull]
    public FileSystemPath AssemblyPath { get; }

    private sealed class Comparer : IEqualityComparer<ExtendedDebugData>
    {
      public bool Equals(ExtendedDebugData x, ExtendedDebugData y)
      {
        return ReferenceEquals(x, y) || x != null && y != null && ReferenceEquals(x.DebugData, y.DebugData) && x.Origin == y.Origin && x.Mvid == y.Mvid;
      }

      public int GetHashCode(ExtendedDebugData obj)
      {
        return obj.DebugData.GetHashCode() ^ obj.Mvid.GetHashCode();
      }
    }
  }
}
