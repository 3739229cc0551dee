// Replacement for JetBrains.Metadata's IMetadataMethod: a method definition.
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataMethod : IMetadataTypeMember, IMetadataAccessRights
  {
    MetadataToken Token { get; }

    [NotNull]
    IMetadataReturnValue ReturnValue { get; }

    [NotNull, ItemNotNull]
    IMetadataParameter[] Parameters { get; }

    [NotNull, ItemNotNull]
    IMetadataGenericParameter[] TypeParameters { get; }

    bool IsVirtual { get; }
    bool IsNewSlot { get; }
    bool IsAbstract { get; }

    /// <summary>
    /// The interface methods the method implements, explicitly or by name and signature.
    /// </summary>
    [NotNull, ItemNotNull]
    System.Collections.Generic.IList<MethodSpecification> ImplementedMethods { get; }
  }
}
