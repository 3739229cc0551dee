using JetBrains.Metadata.Reader.API;
using TypeSystem;
using Xunit;

namespace Mono.Debugging.Tests.Metadata
{
  public class TypeNamesUtilTests
  {
    [Fact]
    public void ParseTypeNameReadsArgumentsArraysAndAssemblies()
    {
      // Parsing works outward from the end. & makes a reference type around a rank-2 array [,]
      // whose element is Map`2, nested in N.Outer with namespace N, and it has two bracketed
      // assembly-qualified arguments. Printing gives back the input string.
      var type = TypeNamesUtil.ParseTypeName("N.Outer+Map`2[[System.String, mscorlib],[System.Int32[], mscorlib]][,]&, Lib, Version=1.0.0.0");

      var array = (IMetadataArrayType) ((IMetadataReferenceType) type).Type;
      Assert.Equal(2u, array.Rank);
      var map = (IMetadataClassType) array.ElementType;
      Assert.False(map.IsResolved);
      Assert.Equal("Map`2", map.Type.Name);
      Assert.Equal("N", map.Type.Namespace);
      Assert.Equal("N.Outer", map.Type.DeclaringType.FullyQualifiedName);
      Assert.Equal("System.String, mscorlib", map.Arguments[0].AssemblyQualifiedName);
      Assert.Equal("System.Int32[]", map.Arguments[1].FullName);
      Assert.Equal("N.Outer+Map`2[[System.String, mscorlib],[System.Int32[], mscorlib]][,]&, Lib, Version=1.0.0.0", type.AssemblyQualifiedName);
    }
  }
}
