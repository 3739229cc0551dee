using System;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// The module whose symbols write a path.
  /// </summary>
  public class SymbolModuleInfo
  {
    public SymbolModuleInfo(Guid mvid)
    {
      Mvid = mvid;
    }

    public Guid Mvid { get; }
  }
}
