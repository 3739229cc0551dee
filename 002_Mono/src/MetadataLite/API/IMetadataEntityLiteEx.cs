/*
 * Reads the entity's known custom attributes and returns the state of the first
 * DebuggerBrowsableAttribute among them, or null when there is none.
 */
using System.Diagnostics;
using System.Linq;
using MetadataLite.JetMetadataLite;

namespace MetadataLite.API
{
  public static class IMetadataEntityLiteEx
  {
    public static DebuggerBrowsableState? GetDebuggerBrowsableState(this IMetadataEntityLite entity)
    {
      var attributes = CustomAttributeInfo.GetKnownAttributes(entity);
      var debuggerAttribute = attributes.OfType<DebuggerBrowsableAttribute>().FirstOrDefault();
      return debuggerAttribute?.State;
    }
  }
}
