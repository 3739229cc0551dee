/*
 * Feeds Main's sequence points, each paired with the IL instructions it covers, to
 * SequencePointMerger and checks the merged list. The instructions are decoded by
 * InstructionReader from the method body that System.Reflection.Metadata reads out of the
 * executable, and the points come from the symbol reader of a dummy session container. For the
 * point at offset 7 every instruction is paired with its branch target, which is what lets that
 * point fold into the previous one.
 */
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Autofac;
using JetBrains.Metadata.IL;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DummyDebugger;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Utils;
using Xunit;

namespace Mono.Debugging.Tests.Symbols
{
  public class SequencePointMergerTests
  {
    /// <summary>
    /// Main's points with the instructions of its own IL up to the next point. The hidden jump at
    /// offset 7 into the loop condition is redirected to its target, so it folds into "var i = 0".
    /// </summary>
    [Fact]
    public void FoldsRedirectedPointsAndTellsWhichPointsToIgnore()
    {
      var token = SymbolsFixture.Token("Program", "Main");
      byte[] il;
      using (var pe = new PEReader(File.OpenRead(SymbolsFixture.ExePath)))
      {
        // The uint token becomes a method definition handle so the PE reader can find the method's
        // RVA and IL body.
        var handle = (MethodDefinitionHandle) MetadataTokens.EntityHandle((int) token);
        il = pe.GetMethodBody(pe.GetMetadataReader().GetMethodDefinition(handle).RelativeVirtualAddress).GetILBytes();
      }
      var instructions = InstructionReader.Read(il);

      using (var container = DebuggerSessionContainer.Build(DummyDebuggerType.Instance))
      using (var reader = container.Resolve<IManagedSymbolReaderFactory>().CreateManagedSymbolReader(FileSystemPath.TryParse(SymbolsFixture.ExePath), DebugSymbolsKind.Any))
      {
        var points = reader.GetMethod(token).SequencePoints;
        // A point owns the instructions from its offset up to the next point's offset, the last
        // point owning everything to the end; at offset 7 each instruction is paired with the
        // instruction at its operand offset, elsewhere with itself.
        var extended = points.Select((point, i) => ExtendedSequencePoint.Create(point, instructions
          .Where(x => x.Offset >= point.Offset && (i + 1 == points.Length || x.Offset < points[i + 1].Offset))
          .Select(x => ExtendedInstruction.Create(x, point.Offset == 7 ? instructions.Single(y => y.Offset == (int) x.Operand) : x))
          .ToList())).ToList();

        var merged = SequencePointMerger.Merge(extended);

        // Exactly one point disappears in the merge: the redirected one at offset 7.
        Assert.Equal(points.Length - 1, merged.Count);
        var init = (CompositeSequencePoint) merged.Single(point => point.Offset == 5);
        Assert.Equal((10, 10, false), (init.StartLine, init.StartColumn, init.IsHidden));
        // After the merge the point at offset 5 reports it should be ignored, while the point at
        // 10 does not.
        Assert.True(extended.Single(point => point.SequencePoint.Offset == 5).ShouldBeIgnored());
        Assert.False(extended.Single(point => point.SequencePoint.Offset == 10).ShouldBeIgnored());
      }
    }
  }
}
