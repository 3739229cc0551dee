/*
 * Checks the lite metadata model against the MetadataSample assembly, which is built once by
 * Debuggee and loaded into a static field shared by every test. Type looks a class up by CLR
 * qualified name and converts it to its lite form, and Int32 does the same for System.Int32 so
 * generics can be constructed. The tests cover generic definitions and constructions, fields with
 * their DebuggerBrowsable state, explicit implementations, enums, arrays, visibility, and assembly
 * equality.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using MetadataLite.API;
using MetadataLite.JetMetadataLite;
using Mono.Debugging.Tests.Debuggees;
using Xunit;

namespace Mono.Debugging.Tests.Metadata
{
  public class MetadataLiteTests
  {
    private static readonly MetadataLoader ourLoader = new MetadataLoader();
    private static readonly IMetadataAssembly ourAssembly = ourLoader.LoadFrom(Debuggee.Build("MetadataSample"));

    private static IMetadataTypeLite Type(string name) => ourAssembly.GetTypeInfoFromQualifiedName(name, true).ToClassType().ToLite();

    [Fact]
    public void LiteModelAnswersFromTheAssemblyFile()
    {
      // Names use CLR form: `1 marks one generic parameter and + separates a nested type from its
      // declaring type.
      var box = Type("Sample.Box`1");
      Assert.True(box.IsGenericTypeDefinition);
      Assert.Equal(new[] { "T" }, box.GenericParameters.Select(parameter => parameter.FullName));
      Assert.Equal("System.Object", box.BaseType.FullName);
      Assert.Equal("Sample.IValue`1", box.ImplementedInterfaces.Single().GetGenericTypeDefinition().FullName);
      Assert.Equal("Sample.Box`1+Nested", ourAssembly.GetTypeInfoFromQualifiedName("Sample.Box`1+Nested", true).ToClassType().ToLite().FullName);
      // The nested type's DeclaringType must equal the lite object for the generic definition
      // obtained separately.
      Assert.Equal(box, Type("Sample.Box`1+Nested").DeclaringType);

      // Substituting Int32 for T makes Field report System.Int32.
      var boxOfInt = box.MakeGenericType(new[] { Int32() });
      Assert.True(boxOfInt.IsConstructedGenericType);
      Assert.Equal("System.Int32", boxOfInt.GetFields().Single(field => field.Name == "Field").Type.FullName);
      Assert.Equal(DebuggerBrowsableState.Never, boxOfInt.GetFields().Single(field => field.Name == "Hidden").GetDebuggerBrowsableState());
      // Field has no DebuggerBrowsable attribute, so its state is null rather than a default
      // value.
      Assert.Null(boxOfInt.GetFields().Single(field => field.Name == "Field").GetDebuggerBrowsableState());

      // The compiler names an explicit property with its interface prefix, as in
      // Sample.IValue<T>.Value, so EndsWith(".Value") finds it.
      var explicitProperty = box.GetProperties().Single(property => property.Name.EndsWith(".Value"));
      Assert.True(explicitProperty.IsExplicitImplementation(out var implemented));
      Assert.Equal("Value", implemented.Name);

      var color = Type("Sample.Color");
      Assert.True(color.IsEnum);
      Assert.Equal("System.Byte", color.EnumUnderlyingType.FullName);
      // Enum values come back boxed as byte, the underlying type, so (byte)1 must match; a boxed
      // int would not be equal.
      Assert.Equal(new[] { ("Red", (object) (byte) 1), ("Green", (byte) 2) }, color.GetEnumElements().Select(e => (e.name, (object) e.value)));

      var answer = Type("Sample.Answer");
      Assert.True(answer.IsPublic);
      Assert.Equal(ourAssembly.AssemblyName.FullName, answer.Assembly.FullName);
    }

    [Fact]
    public void ArrayRankAndMetadataTokenAreZeroWhereThereIsNone()
    {
      // Lists is List<T>[]. The array has rank 1 and token 0 because an array shape has no row of
      // its own, and its element List<T> reports rank 0.
      var lists = Type("Sample.Box`1").GetFields().Single(field => field.Name == "Lists").Type;
      Assert.True(lists.IsArray);
      Assert.Equal(1, lists.ArrayRank);
      Assert.Equal(0, lists.MetadataToken);
      Assert.Equal(0, lists.ElementType.ArrayRank);
      // The top byte of an ECMA-335 metadata token names its table, and 0x02 is TypeDef, so the
      // element carries its definition's token.
      Assert.Equal(0x02, lists.ElementType.MetadataToken >> 24);
    }

    [Fact]
    public void TopLevelInternalAndNestedPublicTypesReportTheirVisibility()
    {
      var @internal = Type("Sample.Internal");
      // A top-level internal type reports IsAssembly, while a public nested type reports IsPublic
      // and not IsAssembly.
      Assert.True(@internal.IsAssembly);
      Assert.False(@internal.IsPublic);
      var nested = Type("Sample.Box`1+Nested");
      Assert.True(nested.IsPublic);
      Assert.False(nested.IsAssembly);
    }

    [Fact]
    public void EqualAssembliesMeetInAHashSet()
    {
      // Both lite assemblies must be equal with equal hash codes for the set to hold a single
      // entry.
      var assemblies = new HashSet<IMetadataAssemblyLite> { ourAssembly.ToLite(), Type("Sample.Color").Assembly };
      Assert.Single(assemblies);
    }

    [Fact]
    public void PropertyReturnAndParameterTypesTakeTheOwnersArguments()
    {
      var boxOfInt = Type("Sample.Box`1").MakeGenericType(new[] { Int32() });
      // The property type and the method's return and parameter types are substituted with the
      // owner's Int32.
      Assert.Equal("System.Int32", boxOfInt.GetProperties().Single(property => property.Name == "Item").Type.FullName);
      var or = boxOfInt.GetMethods().Single(method => method.Name == "Or");
      Assert.Equal("System.Int32", or.ReturnType.FullName);
      Assert.Equal("System.Int32", or.Parameters.Single().Type.FullName);
    }

    [Fact]
    public void ExplicitImplementationOfAGenericInterfaceIsFound()
    {
      var answer = Type("Sample.Answer");
      // The getter comes from the constructed interface IValue<int>. The match must be the
      // explicit getter, named with the interface and its argument, and not the public get_Value
      // that returns 1.
      var interfaceGetter = answer.ImplementedInterfaces.Single().GetMethods().Single(method => method.Name == "get_Value");
      var implementation = answer.FindImplementingInterfaceMethod(interfaceGetter);
      Assert.Equal("Sample.IValue<System.Int32>.get_Value", implementation.Name);

      var pair = Type("Sample.Pair`1");
      Assert.True(pair.GetProperties().Single().IsExplicitImplementation(out var second));
      Assert.Equal("Second", second.Name);
      var secondGetter = pair.ImplementedInterfaces.Single().GetMethods().Single(method => method.Name == "get_Second");
      // Pair implements IPair<T, string>, so the name keeps the type parameter T beside the
      // concrete System.String.
      Assert.Equal("Sample.IPair<T,System.String>.get_Second", pair.FindImplementingInterfaceMethod(secondGetter).Name);
    }

    private static IMetadataTypeLite Int32() => ourAssembly.GetTypeFromQualifiedName("System.Int32", true).ToLite();
  }
}
