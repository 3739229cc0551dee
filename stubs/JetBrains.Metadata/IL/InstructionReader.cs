// Replacement for JetBrains.Metadata's IL reading: decodes a method body's IL bytes into instructions.
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using Mono.Cecil.Cil;

namespace JetBrains.Metadata.IL
{
  public static class InstructionReader
  {
    /// <summary>
    /// Decodes every instruction of <paramref name="code"/>, the IL bytes of one method body.
    /// Throws InvalidOperationException for a byte that starts no opcode or a truncated operand.
    /// </summary>
    [NotNull, ItemNotNull]
    public static List<Instruction> Read([NotNull] byte[] code)
    {
      var instructions = new List<Instruction>();
      var position = 0;
      while (position < code.Length)
      {
        var offset = position;
        int value = code[position++];
        if (value == 0xFE && position < code.Length)
          value = 0xFE00 | code[position++];
        var opcode = Opcode.Get((OpcodeValue) value) ?? throw new InvalidOperationException($"Invalid opcode 0x{value:x} at IL_{offset:x4}");
        instructions.Add(new Instruction(offset, opcode, ReadOperand(code, ref position, opcode.OperandType)));
      }

      return instructions;
    }

    [CanBeNull]
    private static object ReadOperand([NotNull] byte[] code, ref int position, OperandType operandType)
    {
      switch (operandType)
      {
        case OperandType.InlineNone:
          return null;
        case OperandType.ShortInlineI:
          return (int) (sbyte) Take(code, ref position, 1)[0];
        case OperandType.ShortInlineVar:
        case OperandType.ShortInlineArg:
          return (int) Take(code, ref position, 1)[0];
        case OperandType.InlineVar:
        case OperandType.InlineArg:
          return (int) BitConverter.ToUInt16(Take(code, ref position, 2), 0);
        case OperandType.ShortInlineBrTarget:
        {
          var delta = (sbyte) Take(code, ref position, 1)[0];
          return position + delta;
        }
        case OperandType.InlineBrTarget:
        {
          var delta = BitConverter.ToInt32(Take(code, ref position, 4), 0);
          return position + delta;
        }
        case OperandType.InlineI:
          return BitConverter.ToInt32(Take(code, ref position, 4), 0);
        case OperandType.InlineI8:
          return BitConverter.ToInt64(Take(code, ref position, 8), 0);
        case OperandType.ShortInlineR:
          return BitConverter.ToSingle(Take(code, ref position, 4), 0);
        case OperandType.InlineR:
          return BitConverter.ToDouble(Take(code, ref position, 8), 0);
        case OperandType.InlineSwitch:
        {
          var count = BitConverter.ToInt32(Take(code, ref position, 4), 0);
          var deltas = Take(code, ref position, checked(count * 4));
          var targets = new int[count];
          for (var i = 0; i < count; i++)
            targets[i] = position + BitConverter.ToInt32(deltas, i * 4);
          return targets;
        }
        default:
          // InlineField, InlineMethod, InlineType, InlineTok, InlineSig, InlineString: a token.
          return new MetadataToken(BitConverter.ToUInt32(Take(code, ref position, 4), 0));
      }
    }

    [NotNull]
    private static byte[] Take([NotNull] byte[] code, ref int position, int count)
    {
      if (count < 0 || position + count > code.Length)
        throw new InvalidOperationException($"Truncated operand at IL_{position:x4}");
      var bytes = new byte[count];
      Array.Copy(code, position, bytes, 0, count);
      position += count;
      return bytes;
    }
  }
}
