/*
 * Creates PDB-backed symbol readers for a debugger session, from an assembly on disk or from a PDB
 * stream. It returns null rather than throwing when the symbol kind doesn't match or the data is
 * missing or unreadable. For a path, it tries a sibling .pdb first, then PDB names recorded in the
 * assembly's debug directory. If neither is found, it reads portable PDB data embedded in the
 * assembly. All readers from one factory share its import cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Caches;
using JetBrains.Util.Logging;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Debug.Pdb;
using JetBrains.Metadata.Utils.PE.Directories;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  [DebuggerSessionComponent]
  public class ManagedPdbSymbolReaderFactory : IManagedSymbolReaderFactory
  {
    private readonly ILogger myLogger = Logger.GetLogger<ManagedPdbSymbolReaderFactory>();

    [NotNull]
    private readonly DirectMappedCache<ImportScope, IReadOnlyList<IManagedImport>> mySharedCache = new DirectMappedCache<ImportScope, IReadOnlyList<IManagedImport>>(1024);

    public IManagedSymbolReader CreateManagedSymbolReader(FileSystemPath assemblyPath, DebugSymbolsKind symbolsKind, IMetadataAssemblyInternals metadata = null,
                                                          Func<string, FileSystemPath> translatePath = null)
    {
      // Only Any and PdbOnly are handled. MdbOnly and RuntimeSymbols return null before any file
      // access.
      if (symbolsKind != DebugSymbolsKind.Any && symbolsKind != DebugSymbolsKind.PdbOnly)
        return null;
      try
      {
        // An empty, relative, OS-invalid or missing assembly path returns null without a log
        // entry.
        if (assemblyPath.IsEmpty || !assemblyPath.IsAbsolute || !assemblyPath.IsValidOnCurrentOS || !assemblyPath.ExistsFile)
          return null;
        DebugData debugData;
        var pdbPath = ResolvePdb(assemblyPath);
        DebugInfoType type;
        // When ResolvePdb finds no PDB file, the else branch parses the assembly itself as
        // embedded portable PDB.
        if (pdbPath.ExistsFile)
        {
          // If parsing yields no result, the null-conditional leaves debugData null, and no reader
          // is created below.
          var parsedPdb = PdbReader.ReadPdb(pdbPath, PdbParseLevel.PdbExtraData);
          debugData = parsedPdb?.DebugData;
          // The PDB kind is detected from the file separately from parsing it.
          type = PdbUtils.GetPdbType(pdbPath);
        }
        else
          debugData = PdbReader.ReadPdb(assemblyPath, type = DebugInfoType.EmbeddedPortablePdb);

        // The origin is NONE even for embedded data.
        var reader = debugData == null ? null : new ManagedPdbSymbolReader(debugData, DebugDataOrigin.NONE, type, metadata, translatePath, mySharedCache);
        myLogger.Verbose(reader != null ? $"The reader is successfully created for {pdbPath}" : $"Could not create reader for {pdbPath}");
        return reader;
      }
      catch (Exception e)
      {
        // Only the exception message is logged; the stack trace is dropped.
        myLogger.Warn(e.Message);
        return null;
      }
    }

    public IManagedSymbolReader CreateManagedSymbolReader(Stream stream, DebugSymbolsKind symbolsKind, IMetadataAssemblyInternals metadata = null, Func<string, FileSystemPath> translatePath = null)
    {
      if (symbolsKind != DebugSymbolsKind.Any && symbolsKind != DebugSymbolsKind.PdbOnly)
        return null;
      try
      {
        // A new GUID string is passed with each stream read, so no two calls pass the same value.
        var debugData = PdbReader.ReadPdb(stream, Guid.NewGuid().ToString());
        if (debugData == null)
        {
          myLogger.Verbose("Could not create reader for Stream");
          return null;
        }
        // ReadPdb has moved the stream position, so the stream is rewound before the type is
        // detected. A stream that can't seek throws here, the catch block handles it, and the
        // method returns null.
        stream.Seek(0, SeekOrigin.Begin);
        if (!PdbUtils.TryGetPdbType(stream, out var type))
        {
          myLogger.Error("Failed to get pdb type");
          return null;
        }
        var r = new ManagedPdbSymbolReader(debugData, DebugDataOrigin.NONE, type, metadata, translatePath, mySharedCache);
        myLogger.Verbose("The reader is successfully created for Stream");
        return r;
      }
      catch (Exception e)
      {
        myLogger.Error(e, "Failed to ReadPdb from stream");
        return null;
      }
    }

    private FileSystemPath ResolvePdb([NotNull] FileSystemPath assemblyPath)
    {
      // The file with the assembly's name and a .pdb extension in the same folder wins first; for
      // example, App.dll maps to App.pdb.
      var pdbPath = assemblyPath.ChangeExtension("pdb");
      if (pdbPath.ExistsFile)
        return pdbPath;
      try
      {
        // Reading the debug directory may throw. The catch block logs the exception, and the
        // method then returns FileSystemPath.Empty.
        var debugInfos = PdbUtils.GetDebugInfosThrow(assemblyPath);
        foreach (var debugInfo in debugInfos)
        {
          if (debugInfo.PdbFile == null)
            continue;
          pdbPath = FileSystemPath.TryParse(debugInfo.PdbFile);
          if (pdbPath.IsEmpty)
            continue;
          // A relative recorded name such as obj/App.pdb is resolved against the assembly's
          // folder. A path rooted at a drive root is left unchanged.
          if (!pdbPath.IsAbsolute && !pdbPath.IsRelativeToDriveRoot())
            pdbPath = pdbPath.MakeAbsoluteBasedOn(assemblyPath.Directory);
          // The first entry that passes every check is returned, and later entries are not
          // examined.
          if (pdbPath.IsValidOnCurrentOS && pdbPath.IsAbsolute && pdbPath.ExistsFile)
            return pdbPath;
        }
      }
      catch (Exception e)
      {
        myLogger.Warn(e, ExceptionOrigin.CodeInspection, $"Failed to read debug info from binary {assemblyPath}");
      }

      return FileSystemPath.Empty;
    }
  }
}
