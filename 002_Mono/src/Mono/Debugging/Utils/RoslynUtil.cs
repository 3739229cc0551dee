/*
 * Exercises the Roslyn C# compiler once on a tiny program so that later compilations run faster,
 * and checks whether metadata references point at readable images. The warm-up parses, binds and
 * emits a program against corlib and System.Linq, and its result is thrown away. The validity
 * checks turn a BadImageFormatException into false.
 */
using System;
using System.IO;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Mono.Debugging.Utils
{
  public static class RoslynUtil
  {
    public static void WarmUpRoslyn(ILogger logger)
    {
      // All the work runs inside the logger's CatchWarn and DoActivity wrappers, and nothing is
      // returned to the caller.
      logger.CatchWarn(() =>
      {
        logger.DoActivity("WarmUpRoslyn", null, () =>
        {
          // The snippet holds a lambda and a LINQ extension call, so binding, overload resolution
          // and lambda lowering all get exercised, not just parsing.
          var syntaxTree = CSharpSyntaxTree.ParseText(@"
using System;
using System.Linq;
public class Lambda
{
	public static void Main()
	{
		default(int[]).Select(x=>-x);	
	}
}");
          // These using declarations dispose both metadata objects when the lambda ends, after
          // Emit has finished with them.
          using var objectRef = AssemblyMetadata.CreateFromFile(typeof(object).Assembly.GetPath().FullPath);
          using var linqRef = AssemblyMetadata.CreateFromFile(typeof(Enumerable).Assembly.GetPath().FullPath);
          var compilation = CSharpCompilation.Create("WarmUp", new[]{syntaxTree}, new PortableExecutableReference[]{objectRef.GetReference(), linqRef.GetReference()});
          compilation.GetDiagnostics();
          using var peStream = new MemoryStream();
          // ToArray forces the lazy Select, so every diagnostic message is actually formatted; the
          // messages are then discarded.
          _ = compilation.Emit(peStream).Diagnostics.Select(x => x.GetMessage()).ToArray();
        });
      });
    }


    public static bool IsValidReference(this PortableExecutableReference reference)
    {
      try
      {
        Metadata metadata = reference.GetMetadata();
        switch (metadata)
        {
          case AssemblyMetadata assemblyMetadata:
            // Only the first module is read. A reference counts as valid when that module's
            // metadata reader reports it as an assembly.
            return assemblyMetadata.GetModules()[0].GetMetadataReader().IsAssembly;
          case ModuleMetadata moduleMetadata:
            // A module is accepted whenever it has a name; any other metadata kind falls through
            // to true.
            return moduleMetadata.Name != null;
          default:
            // Should not happened
            return true;
        }
      }
      catch (BadImageFormatException)
      {
        return false;
      }
    }
    
    public static bool IsValidAssemblyMetadata(this AssemblyMetadata metadata)
    {
      try
      {
        return metadata.GetModules()[0].GetMetadataReader().IsAssembly;
      }
      catch (BadImageFormatException)
      {
        return false;
      }
    }
  }
}
