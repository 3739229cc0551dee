// Replacement for JetBrains.Metadata's AssemblyId: names a loaded module by its MVID.
using System;

namespace JetBrains.Metadata.Reader.API
{
  public readonly struct AssemblyId
  {
    public AssemblyId(Guid mvid)
    {
      Mvid = mvid;
    }

    public Guid Mvid { get; }
  }
}
