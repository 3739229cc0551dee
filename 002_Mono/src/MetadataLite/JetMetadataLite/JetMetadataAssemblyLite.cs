/*
 * Wraps an assembly from the metadata reader behind the lite assembly interface. It forwards the
 * assembly's names and bases equality and hashing on the wrapped assembly, so two wrappers of one
 * assembly compare equal.
 */
using System;
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
  public class JetMetadataAssemblyLite : IMetadataAssemblyLite, IEquatable<IMetadataAssemblyLite>
  {
    public IMetadataAssembly MetadataAssembly { get; }

    public JetMetadataAssemblyLite(IMetadataAssembly metadataAssembly)
    {
      MetadataAssembly = metadataAssembly;
    }

    /// <summary>
    /// Both names are null when the assembly has no assembly name.
    /// </summary>
    public string Name => MetadataAssembly.AssemblyName?.Name;
    public string FullName => MetadataAssembly.AssemblyName?.FullName;

    public bool Equals(IMetadataAssemblyLite other)
    {
      // Only another wrapper of this class can be equal; any other implementation of the interface
      // returns false.
      return other is JetMetadataAssemblyLite jetLite && MetadataAssembly.Equals(jetLite.MetadataAssembly);
    }

    public override bool Equals(object obj) => obj is IMetadataAssemblyLite other && Equals(other);

    public override int GetHashCode() => MetadataAssembly.GetHashCode();
  }
}
