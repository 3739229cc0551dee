// Replacement for JetBrains.Metadata's PdbUtils: the kind of a PDB file and the PDB paths a binary
// records, read with System.Reflection.Metadata.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug.Pdb
{
  public static class PdbUtils
  {
    public static DebugInfoType GetPdbType([NotNull] FileSystemPath pdbPath)
    {
      using (var stream = File.OpenRead(pdbPath.FullPath))
      {
        return TryGetPdbType(stream, out var type) ? type : throw new BadImageFormatException($"{pdbPath} is no PDB file");
      }
    }

    /// <summary>
    /// Reads the signature at the stream's position: "BSJB" starts a portable PDB, "Microsoft C/C++ MSF" a Windows one.
    /// </summary>
    public static bool TryGetPdbType([NotNull] Stream stream, out DebugInfoType type)
    {
      var signature = new byte[4];
      var read = stream.Read(signature, 0, signature.Length);
      var text = Encoding.ASCII.GetString(signature, 0, read);
      type = text == "BSJB" ? DebugInfoType.PortablePdb : DebugInfoType.PDB;
      return text == "BSJB" || text == "Micr";
    }

    /// <summary>
    /// The CodeView entries of the binary's debug directory; throws when the binary can't be read.
    /// </summary>
    [NotNull]
    public static IReadOnlyList<PdbDebugInfo> GetDebugInfosThrow([NotNull] FileSystemPath assemblyPath)
    {
      using (var peReader = new PEReader(File.OpenRead(assemblyPath.FullPath)))
      {
        return peReader.ReadDebugDirectory()
          .Where(entry => entry.Type == DebugDirectoryEntryType.CodeView)
          .Select(entry => new PdbDebugInfo(peReader.ReadCodeViewDebugDirectoryData(entry).Path))
          .ToList();
      }
    }
  }
}
