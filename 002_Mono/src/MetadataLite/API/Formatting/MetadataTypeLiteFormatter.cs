/*
 * Turns a metadata type into its C# spelling by recursion. Arrays, pointers and by-refs format
 * their element type and add a suffix. Class-like types format their generic arguments first and
 * hand the finished strings to FormatName. FormatName walks out through the declaring types,
 * giving each one its share of those strings, and takes the namespace from the outermost type's
 * generic definition.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace MetadataLite.API.Formatting
{
  public static class MetadataTypeLiteFormatter
  {
    /// <summary>
    /// Keyed by full name. It is consulted only when aliases are asked for and the type is from the
    /// core library, so a user type also named System.Int32 keeps its name.
    /// </summary>
    private static readonly Dictionary<string, string> ourAliases = new Dictionary<string, string>
    {
      {"System.Void", "void"}, {"System.Boolean", "bool"}, {"System.Char", "char"}, {"System.SByte", "sbyte"},
      {"System.Byte", "byte"}, {"System.Int16", "short"}, {"System.UInt16", "ushort"}, {"System.Int32", "int"},
      {"System.UInt32", "uint"}, {"System.Int64", "long"}, {"System.UInt64", "ulong"}, {"System.Single", "float"},
      {"System.Double", "double"}, {"System.Decimal", "decimal"}, {"System.String", "string"}, {"System.Object", "object"}
    };

    /// <summary>
    /// The type as C# spells it: "N.Outer&lt;int&gt;.Inner", "int[,]", "T". A generic definition
    /// shows its type parameters. Arguments are joined by a comma with no space, as compilers name
    /// explicit implementations ("N.IPair&lt;T,string&gt;.Second").
    /// </summary>
    [NotNull]
    public static string FormatCSharp([NotNull] this IMetadataTypeLite type, [NotNull] ITypeFormattingOptions options)
    {
      if (type.IsArray)
        return type.ElementType.FormatCSharp(options) + "[" + new string(',', type.ArrayRank - 1) + "]";
      if (type.IsPointer)
        return type.ElementType.FormatCSharp(options) + "*";
      if (type.IsByRef)
        return type.ElementType.FormatCSharp(options) + "&";
      // Anything else that is not class-like is printed by its short name alone, with no
      // namespace, arguments or assembly suffix.
      if (!type.IsClassLike)
        return type.ShortName;

      if (options.UseTypeAliases && type.IsCorLibType && ourAliases.TryGetValue(type.FullName, out var alias))
        return alias;

      // A definition shows its own parameters, so List`1 prints as "List<T>" rather than with
      // empty brackets.
      var arguments = type.IsGenericTypeDefinition ? type.GenericParameters : type.GenericArguments;
      var name = FormatName(type, arguments.Select(argument => argument.FormatCSharp(options)).ToList(), options);
      // The suffix is added only when the option is set and the assembly and its full name are
      // both non-null.
      return options.AssemblyQualification && type.Assembly?.FullName is { } assemblyName ? name + ", " + assemblyName : name;
    }

    /// <summary>
    /// The arguments are those of the type and of its declaring types, outermost first.
    /// </summary>
    [NotNull]
    private static string FormatName([NotNull] IMetadataTypeLite type, [NotNull] IReadOnlyList<string> arguments, [NotNull] ITypeFormattingOptions options)
    {
      var shortName = type.ShortName;
      var tick = shortName.IndexOf('`');
      // The count after the backtick is how many of the trailing arguments belong to this type:
      // "Dictionary`2" takes 2 and prints as "Dictionary".
      var ownCount = tick < 0 ? 0 : int.Parse(shortName.Substring(tick + 1));
      var name = tick < 0 ? shortName : shortName.Substring(0, tick);
      // The leading arguments go to the declaring types. For Outer`1.Inner`1 with [int, string],
      // Inner takes "string" and Outer gets [int], giving "Outer<int>.Inner<string>". A nested
      // type with no backtick takes none, so all of them go out to Outer.
      var outerArguments = arguments.Take(arguments.Count - ownCount).ToList();
      if (ownCount > 0)
        name += "<" + string.Join(",", arguments.Skip(outerArguments.Count)) + ">";

      if (!options.FullyQualifiedNames)
        return name;
      if (type.DeclaringType is { } declaringType)
        return FormatName(declaringType, outerArguments, options) + "." + name;

      // The namespace is the definition's full name minus the short name and its dot. "N.List`1"
      // (8 characters) minus "List`1" (6) minus 1 gives 1, so "N". With no namespace the length is
      // -1 and only the name is returned.
      var definitionName = type.GetGenericTypeDefinition().FullName;
      var namespaceLength = definitionName.Length - shortName.Length - 1;
      return namespaceLength > 0 ? definitionName.Substring(0, namespaceLength) + "." + name : name;
    }
  }
}
