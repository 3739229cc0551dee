// Replacement for JetBrains.Metadata's Opcode: one IL opcode, its value, name and operand kind, taken
// from Mono.Cecil's opcode table. There is one instance per opcode, so instances compare by reference.
using System.Collections.Generic;
using System.Reflection;
using Mono.Cecil.Cil;

namespace JetBrains.Metadata.IL
{
  public sealed class Opcode
  {
    private static readonly Dictionary<OpcodeValue, Opcode> ourByValue = new Dictionary<OpcodeValue, Opcode>();

    static Opcode()
    {
      foreach (var field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
      {
        var opCode = (OpCode) field.GetValue(null);
        var opcode = new Opcode((OpcodeValue) (ushort) opCode.Value, opCode.Name, opCode.OperandType);
        ourByValue[opcode.Value] = opcode;
      }
    }

    private Opcode(OpcodeValue value, string name, OperandType operandType)
    {
      Value = value;
      Name = name;
      OperandType = operandType;
    }

    public OpcodeValue Value { get; }

    /// <summary>
    /// The IL assembler name, e.g. "ldarg.s".
    /// </summary>
    public string Name { get; }

    internal OperandType OperandType { get; }

    /// <summary>
    /// Null for a value that is no opcode.
    /// </summary>
    internal static Opcode Get(OpcodeValue value) => ourByValue.TryGetValue(value, out var opcode) ? opcode : null;

    public override string ToString() => Name;
  }
}
