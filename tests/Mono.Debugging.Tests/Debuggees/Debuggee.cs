/*
 * Build compiles the debuggee named n from Debuggees/n.cs in the test output directory, in Debug
 * mode and against only the assembly of object. It writes the exe and its portable PDB into a new
 * temp directory and caches the exe path by name, so later calls for the same name reuse that
 * file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace Mono.Debugging.Tests.Debuggees
{
  /// <summary>
  /// Compiles the debuggee programs kept beside this file into exes with portable PDBs, once each.
  /// </summary>
  public static class Debuggee
  {
    private static readonly ConcurrentDictionary<string, string> ourBuilt = new ConcurrentDictionary<string, string>();

    public static string Build(string name)
    {
      // Under concurrent calls for one name, GetOrAdd may run this factory more than once, but
      // only one resulting path is stored and returned to all callers.
      return ourBuilt.GetOrAdd(name, n =>
      {
        var sourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Debuggees", n + ".cs");
        // Giving the tree its source path puts that path into the PDB documents, which is the same
        // path SoftSession.SourceOf builds for comparing stop locations.
        var tree = CSharpSyntaxTree.ParseText(File.ReadAllText(sourcePath), path: sourcePath, encoding: Encoding.UTF8);
        var compilation = CSharpCompilation.Create(n, new[] { tree },
          new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
          new CSharpCompilationOptions(OutputKind.ConsoleApplication, optimizationLevel: OptimizationLevel.Debug));
        // A random directory per debuggee leaves room beside the exe for marker files and for
        // deleting the PDB without touching other builds.
        var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "debuggees-" + Path.GetRandomFileName())).FullName;
        var exePath = Path.Combine(directory, n + ".exe");
        using (var exe = File.Create(exePath))
        using (var pdb = File.Create(Path.ChangeExtension(exePath, ".pdb")))
        {
          var result = compilation.Emit(exe, pdb, options: new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb));
          // A throw inside the factory stores nothing, so a later call compiles again; the files
          // already created stay on disk.
          if (!result.Success)
            throw new InvalidDataException(string.Join("\n", result.Diagnostics));
        }
        return exePath;
      });
    }
  }
}
