/*
 * Reports the metadata type of a debugger value that is not null.
 */
using JetBrains.Annotations;
using MetadataLite.API;

namespace MetadataLite.Services
{
  public interface IValueMetadataProvider<in TValue>
  {
    IMetadataTypeLite GetValueType([NotNull] TValue value);
  }
}
