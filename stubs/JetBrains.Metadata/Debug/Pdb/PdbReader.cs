// Replacement for JetBrains.Metadata's PdbReader: reads a portable PDB (a file, a stream, or the one
// embedded in a binary) into DebugData with System.Reflection.Metadata.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug.Pdb
{
  public static class PdbReader
  {
    private static readonly Guid ourAsyncMethodSteppingInformation = new Guid("54FD2AC5-E925-401A-9C2A-F94F171072F8");
    private static readonly Guid ourStateMachineHoistedLocalScopes = new Guid("6DA9A61E-F8C7-4874-BE62-68BC5630DF71");

    [NotNull]
    public static ParsedPdb ReadPdb([NotNull] FileSystemPath pdbPath, PdbParseLevel level)
    {
      using (var stream = File.OpenRead(pdbPath.FullPath))
      {
        return new ParsedPdb(ReadPdb(stream, pdbPath.FullPath));
      }
    }

    /// <summary>
    /// Reads the portable PDB embedded in the binary; null when it embeds none.
    /// </summary>
    [CanBeNull]
    public static DebugData ReadPdb([NotNull] FileSystemPath assemblyPath, DebugInfoType type)
    {
      if (type != DebugInfoType.EmbeddedPortablePdb)
        throw new NotSupportedException($"Reading {type} from a binary");
      using (var peReader = new PEReader(File.OpenRead(assemblyPath.FullPath)))
      {
        var entries = peReader.ReadDebugDirectory().Where(entry => entry.Type == DebugDirectoryEntryType.EmbeddedPortablePdb).ToList();
        if (entries.Count == 0)
          return null;
        using (var provider = peReader.ReadEmbeddedPortablePdbDebugDirectoryData(entries[0]))
        {
          return Read(provider.GetMetadataReader(), assemblyPath.FullPath);
        }
      }
    }

    /// <summary>
    /// Reads a portable PDB from the stream, which is left open.
    /// </summary>
    [NotNull]
    public static DebugData ReadPdb([NotNull] Stream stream, [NotNull] string name)
    {
      using (var provider = MetadataReaderProvider.FromPortablePdbStream(stream, MetadataStreamOptions.LeaveOpen | MetadataStreamOptions.PrefetchMetadata))
      {
        return Read(provider.GetMetadataReader(), name);
      }
    }

    private static DebugData Read(MetadataReader reader, string name)
    {
      var documents = reader.Documents.Select(handle => reader.GetDocument(handle))
        .Select((document, index) => new DebugDocument(index, reader.GetString(document.Name), reader.GetGuid(document.HashAlgorithm),
          document.Hash.IsNil ? null : reader.GetBlobBytes(document.Hash)) { Language = reader.GetGuid(document.Language) })
        .ToList();
      var importScopes = new Dictionary<ImportScopeHandle, ImportScope>();
      var methods = new List<DebugMethod>();
      foreach (var debugHandle in reader.MethodDebugInformation)
      {
        var methodHandle = debugHandle.ToDefinitionHandle();
        var scopes = reader.GetLocalScopes(methodHandle).Select(handle => reader.GetLocalScope(handle)).ToList();
        var info = reader.GetMethodDebugInformation(debugHandle);
        if (info.SequencePointsBlob.IsNil && scopes.Count == 0)
          continue;

        var sequencePoints = info.GetSequencePoints()
          .Select(point => new SequencePoint(DocumentIndex(point.Document), point.Offset, point.StartLine, point.StartColumn, point.EndLine, point.EndColumn, point.IsHidden))
          .ToList();
        var kickoff = info.GetStateMachineKickoffMethod();
        var method = new DebugMethod(Token(methodHandle), kickoff.IsNil ? (MetadataToken?) null : Token(kickoff),
          sequencePoints, sequencePoints.Select(point => point.DocumentIndex).Distinct().ToList(),
          ReadCustomDebugInformation(reader, methodHandle, ourStateMachineHoistedLocalScopes, ReadHoistedLocalScopes),
          ReadCustomDebugInformation(reader, methodHandle, ourAsyncMethodSteppingInformation, ReadAsyncSteppingInformation));
        method.RootScope = ReadLocalScopes(reader, method, scopes, importScopes);
        methods.Add(method);
      }

      return new DebugData(name, documents, methods);
    }

    /// <summary>
    /// The table orders a method's scopes by start offset, outer before inner at the same start, so
    /// each scope's parent is the innermost earlier scope that contains it.
    /// </summary>
    private static LocalScope ReadLocalScopes(MetadataReader reader, DebugMethod method, List<System.Reflection.Metadata.LocalScope> scopes,
                                              Dictionary<ImportScopeHandle, ImportScope> importScopes)
    {
      if (scopes.Count == 0)
        return new LocalScope(method, null, 0, 0, new DebugLocalVariable[0], null);

      LocalScope root = null;
      var open = new Stack<LocalScope>();
      foreach (var scope in scopes)
      {
        while (open.Count > 0 && open.Peek().EndOffset < scope.EndOffset)
          open.Pop();
        var variables = scope.GetLocalVariables().Select(handle => reader.GetLocalVariable(handle))
          .Select(variable => new DebugLocalVariable(reader.GetString(variable.Name), variable.Index))
          .ToList();
        var localScope = new LocalScope(method, open.Count > 0 ? open.Peek() : root, scope.StartOffset, scope.EndOffset, variables,
          GetImportScope(reader, scope.ImportScope, importScopes));
        root = root ?? localScope;
        open.Push(localScope);
      }

      return root;
    }

    /// <summary>
    /// One object a handle, so that scopes sharing imports share the object.
    /// </summary>
    private static ImportScope GetImportScope(MetadataReader reader, ImportScopeHandle handle, Dictionary<ImportScopeHandle, ImportScope> importScopes)
    {
      if (handle.IsNil)
        return null;
      if (importScopes.TryGetValue(handle, out var result))
        return result;

      var scope = reader.GetImportScope(handle);
      // A type import holds a type handle where the others hold the namespace's blob: each is read by its kind.
      var imports = scope.GetImports()
        .Select(import => import.Kind == ImportDefinitionKind.ImportType || import.Kind == ImportDefinitionKind.AliasType
          ? new Import(ReadUtf8(reader, import.Alias), null, new MetadataToken((uint) MetadataTokens.GetToken(import.TargetType)))
          : new Import(ReadUtf8(reader, import.Alias), ReadUtf8(reader, import.TargetNamespace), MetadataToken.Nil))
        .ToList();
      return importScopes[handle] = new ImportScope(GetImportScope(reader, scope.Parent, importScopes), imports);
    }

    private static T ReadCustomDebugInformation<T>(MetadataReader reader, MethodDefinitionHandle method, Guid kind, Func<BlobReader, T> read)
      where T : class
    {
      foreach (var handle in reader.GetCustomDebugInformation(method))
      {
        var information = reader.GetCustomDebugInformation(handle);
        if (reader.GetGuid(information.Kind) == kind)
          return read(reader.GetBlobReader(information.Value));
      }

      return null;
    }

    private static StateMachineHoistedLocalScopesData ReadHoistedLocalScopes(BlobReader blob)
    {
      var scopes = new List<(int, int)>();
      while (blob.RemainingBytes > 0)
      {
        var start = blob.ReadInt32();
        scopes.Add((start, start + blob.ReadInt32()));
      }

      return new StateMachineHoistedLocalScopesData(scopes);
    }

    /// <summary>
    /// The catch handler offset is stored plus one, with zero for none.
    /// </summary>
    private static AsyncMethodSteppingInformationData ReadAsyncSteppingInformation(BlobReader blob)
    {
      var catchHandler = blob.ReadUInt32();
      var steps = new List<(int, int, MetadataToken)>();
      while (blob.RemainingBytes > 0)
        steps.Add((blob.ReadInt32(), blob.ReadInt32(), Token(MetadataTokens.MethodDefinitionHandle(blob.ReadCompressedInteger()))));

      return new AsyncMethodSteppingInformationData(catchHandler == 0 ? (int?) null : (int) catchHandler - 1, steps);
    }

    private static int DocumentIndex(DocumentHandle handle)
    {
      return MetadataTokens.GetRowNumber(handle) - 1;
    }

    private static MetadataToken Token(MethodDefinitionHandle handle)
    {
      return new MetadataToken((uint) MetadataTokens.GetToken(handle));
    }

    private static string ReadUtf8(MetadataReader reader, BlobHandle handle)
    {
      return handle.IsNil ? null : Encoding.UTF8.GetString(reader.GetBlobBytes(handle));
    }
  }
}
