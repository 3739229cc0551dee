/*
 * Builds the Symbols debuggee once, on first use of the class, and gives tests its executable
 * path, its source file under the test output directory, its module version id and its method
 * tokens. Each token or Mvid read opens the module with Mono.Cecil and disposes it afterwards, so
 * no handle to the executable stays open between reads.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Rocks;
using Mono.Debugging.Tests.Debuggees;

namespace Mono.Debugging.Tests.Symbols
{
  /// <summary>
  /// The Symbols debuggee compiled with its portable PDB beside it, and the tokens of its methods.
  /// </summary>
  public static class SymbolsFixture
  {
    public static readonly string ExePath = Debuggee.Build("Symbols");

    public static readonly string SourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Debuggees", "Symbols.cs");

    public static Guid Mvid => Read(module => module.Mvid);

    public static uint Token(string typeName, string methodName)
    {
      // Types match by name prefix, so a generated name starting with "<Run>" is found; Single
      // throws when no type or several match.
      return Read(module => module.GetAllTypes().Single(type => type.Name.StartsWith(typeName)).Methods.Single(method => method.Name == methodName)
        .MetadataToken.ToUInt32());
    }

    private static T Read<T>(Func<ModuleDefinition, T> read)
    {
      using (var module = ModuleDefinition.ReadModule(ExePath))
        return read(module);
    }
  }
}
