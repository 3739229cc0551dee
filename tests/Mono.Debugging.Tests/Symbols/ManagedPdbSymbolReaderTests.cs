/*
 * Checks the managed symbol reader against the Symbols debuggee's portable PDB. Each test builds a
 * dummy debugger session container, resolves the symbol reader factory, opens a reader on the
 * built executable and runs its assertions while that reader is alive. The tests cover a method's
 * sequence points, local scopes and imports, async kickoff and stepping data, the document list
 * with its checksum and methods, offset-to-point and line-to-method lookup, and the inclusive end
 * line in position checks. Every expected line, column and offset comes from the fixture's source
 * file, so editing that source shifts them.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Autofac;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DummyDebugger;
using Mono.Debugging.Client.ManagedSymbols;
using Xunit;

namespace Mono.Debugging.Tests.Symbols
{
  public class ManagedPdbSymbolReaderTests
  {
    /// <summary>
    /// Main's metadata token, read through SymbolsFixture when the class is first used, so every
    /// test looks Main up by the same value.
    /// </summary>
    private static readonly uint ourMain = SymbolsFixture.Token("Program", "Main");

    /// <summary>
    /// The reader is disposed before the container, in reverse order of the using blocks, so the
    /// action must not keep the reader for use after it returns.
    /// </summary>
    private static void WithReader(Action<IManagedSymbolReader> action)
    {
      using (var container = DebuggerSessionContainer.Build(DummyDebuggerType.Instance))
      using (var reader = container.Resolve<IManagedSymbolReaderFactory>().CreateManagedSymbolReader(FileSystemPath.TryParse(SymbolsFixture.ExePath), DebugSymbolsKind.Any))
        action(reader);
    }

    [Fact]
    public void GivesSequencePointsScopesAndImportsOfAMethod()
    {
      WithReader(reader =>
      {
        var main = reader.GetMethod(ourMain);

        var points = main.SequencePoints;
        Assert.Equal((1, 9, 5, 9, 29, false), (points[1].Offset, points[1].StartLine, points[1].StartColumn, points[1].EndLine, points[1].EndColumn, points[1].IsHidden));
        // Single fails on zero or several matches, so this also proves that exactly one point sits
        // at offset 7.
        Assert.True(points.Single(point => point.Offset == 7).IsHidden);
        Assert.Equal(SymbolsFixture.SourcePath, points[1].Document.URL.FullPath);

        var root = main.RootScope;
        // Scopes mirror the source blocks: the root holds only count, its only child holds i in IL
        // slot 1, and that child's only child holds text.
        Assert.Equal(new[] { "count" }, root.LocalVariables.Select(variable => variable.Name));
        Assert.Equal(("i", 1), (root.Children.Single().LocalVariables.Single().Name, root.Children.Single().LocalVariables.Single().IlIndex));
        Assert.Equal("text", root.Children.Single().Children.Single().LocalVariables.Single().Name);
        // Imports come back in declaration order as (alias, namespace) pairs; plain usings have a
        // null alias, and an alias whose target is not a namespace, like Sb, has a null
        // TargetNamespace.
        Assert.Equal(new[] { (null, "System.Text"), (null, "System.Threading.Tasks"), ("IO", "System.IO"), ("Sb", null) },
          root.ImportScope.Imports.Select(import => (import.Alias, import.TargetNamespace)));
        // The import scope chain is exactly two levels deep above the method's own scope.
        Assert.Null(root.ImportScope.Parent.Parent);
      });
    }

    [Fact]
    public void GivesKickoffAndSteppingDataOfAnAsyncMethod()
    {
      WithReader(reader =>
      {
        // The state machine type is matched by the prefix <Run>, because SymbolsFixture.Token
        // compares type names with StartsWith.
        var moveNext = reader.GetMethod(SymbolsFixture.Token("<Run>", "MoveNext"));

        // KickoffMethod maps the generated MoveNext back to Run, its async method; for an ordinary
        // method such as Main it is null.
        Assert.Equal(SymbolsFixture.Token("Program", "Run"), moveNext.KickoffMethod);
        // One await gives exactly one step, which resumes later in the IL than it yields and
        // resumes in MoveNext itself.
        var step = moveNext.AsyncMethodSteppingInformation.Steps.Single();
        Assert.True(step.ResumeOffset > step.YieldOffset);
        Assert.Equal(moveNext.Token, step.ResumeMethod.Value);
        Assert.Null(reader.GetMethod(ourMain).KickoffMethod);
      });
    }

    [Fact]
    public void GivesDocumentsWithChecksumAndTheirMethods()
    {
      WithReader(reader =>
      {
        var document = reader.GetDocuments().Single();

        // Lookup by path returns the very instance listed by GetDocuments, not an equal copy.
        Assert.Same(document, reader.GetDocument(FileSystemPath.TryParse(SymbolsFixture.SourcePath)));
        Assert.Equal(new Guid("ff1816ec-aa5e-4d10-87f7-6f4963833460"), document.CheckSumAlgorithmId);
        // The compiler hashes the text as it encodes it, with the UTF-8 preamble.
        using (var sha1 = SHA1.Create())
          Assert.Equal(sha1.ComputeHash(Encoding.UTF8.GetPreamble().Concat(File.ReadAllBytes(SymbolsFixture.SourcePath)).ToArray()), document.Checksum);
        // Both Main and the state machine's MoveNext belong to the one document; tokens are sorted
        // because the document's method order is not relied on.
        Assert.Equal(new[] { ourMain, SymbolsFixture.Token("<Run>", "MoveNext") }, document.Methods.Select(method => method.Token).OrderBy(token => token));
      });
    }

    [Fact]
    public void FindsThePointOfAnOffsetAndTheMethodsOfALine()
    {
      WithReader(reader =>
      {
        var main = reader.GetMethod(ourMain);
        var document = reader.GetDocuments().Single();

        Assert.Equal(9, main.GetSequencePoint(3, false).StartLine);
        // With false the hidden point at offset 7 is returned as is; with true it is skipped in
        // favour of the visible point at offset 5.
        Assert.True(main.GetSequencePoint(7, false).IsHidden);
        Assert.Equal(5, main.GetSequencePoint(7, true).Offset);
        Assert.Equal(new[] { ourMain }, document.GetMethodsFromLine(12).Select(method => method.Token));
        Assert.Equal(new[] { SymbolsFixture.Token("<Run>", "MoveNext") }, document.GetMethodsFromLine(20).Select(method => method.Token));
        var best = document.ResolveBestMethodAndSequencePoints(12, 1);
        Assert.Equal((ourMain, 12, 7), (best.Item1.Token, best.Item2.Single().StartLine, best.Item2.Single().StartColumn));
      });
    }

    /// <summary>
    /// The symbols end a one-line statement on its own line, so the end line is inclusive.
    /// </summary>
    [Fact]
    public void EndLineIsTheLastLineOfTheStatement()
    {
      WithReader(reader =>
      {
        var point = reader.GetMethod(ourMain).GetSequencePoint(1, false);
        var url = point.Document.URL;

        Assert.Equal(point.StartLine, point.EndLine);
        // Column 28 is inside and column 29 is not, so the end column is exclusive even though the
        // end line is inclusive.
        Assert.True(point.IsInside(url, 9, 28));
        Assert.False(point.IsInside(url, 9, 29));
        // A plain file path is accepted in place of the document URL.
        Assert.True(point.IsInside(FileSystemPath.TryParse(SymbolsFixture.SourcePath), 9, 28));
        Assert.Equal(ManagedSymbolsUtil.RelativePosition.After, point.GetRelativePositionOfPoint(url, 10, 1));
      });
    }
  }
}
