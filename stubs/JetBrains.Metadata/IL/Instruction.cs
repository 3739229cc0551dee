// Replacement for JetBrains.Metadata's Instruction: one decoded IL instruction.
using JetBrains.Annotations;

namespace JetBrains.Metadata.IL
{
  public class Instruction
  {
    public Instruction(int offset, [NotNull] Opcode code, [CanBeNull] object operand)
    {
      Offset = offset;
      Code = code;
      Operand = operand;
    }

    /// <summary>
    /// IL offset of the instruction in its method body.
    /// </summary>
    public int Offset { get; }

    [NotNull]
    public Opcode Code { get; }

    /// <summary>
    /// A boxed MetadataToken for token operands (call, ldfld, ldstr, ...), the absolute target offset
    /// (int) of a branch, an int[] of absolute targets for switch, the int, long, float or double of
    /// a constant, the index (int) of a variable; null when the opcode takes none.
    /// </summary>
    [CanBeNull]
    public object Operand { get; }

    public override string ToString() => Operand == null ? $"IL_{Offset:x4}: {Code}" : $"IL_{Offset:x4}: {Code} {Operand}";
  }
}
