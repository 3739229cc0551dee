using System;

namespace Debugger.Common
{
  /// <summary>
  /// Language ids of source documents, as portable PDBs write them.
  /// </summary>
  public static class Languages
  {
    public static readonly Guid FSharp = new Guid("ab4f38c9-b6e6-43ba-be3b-58080b2ccce3");
  }
}
