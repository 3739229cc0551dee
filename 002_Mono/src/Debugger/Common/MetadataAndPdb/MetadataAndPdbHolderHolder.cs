namespace Debugger.Common.MetadataAndPdb
{
  /// <summary>
  /// The metadata and symbols of a module of the debugged program.
  /// </summary>
  public class MetadataAndPdbHolderHolder
  {
  }
}
