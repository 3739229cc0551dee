// Replacement for JetBrains.Metadata's Opcodes: named opcodes, spelled after their IL names ("ldarg.s"
// is Ldarg_s). Only the ones the callers name.
namespace JetBrains.Metadata.IL
{
  public static class Opcodes
  {
    public static readonly Opcode Box = Opcode.Get(OpcodeValue.Box);
    public static readonly Opcode Conv_i = Opcode.Get(OpcodeValue.Conv_I);
    public static readonly Opcode Conv_i1 = Opcode.Get(OpcodeValue.Conv_I1);
    public static readonly Opcode Conv_i2 = Opcode.Get(OpcodeValue.Conv_I2);
    public static readonly Opcode Conv_i4 = Opcode.Get(OpcodeValue.Conv_I4);
    public static readonly Opcode Conv_i8 = Opcode.Get(OpcodeValue.Conv_I8);
    public static readonly Opcode Conv_ovf_i = Opcode.Get(OpcodeValue.Conv_Ovf_I);
    public static readonly Opcode Conv_ovf_i1 = Opcode.Get(OpcodeValue.Conv_Ovf_I1);
    public static readonly Opcode Conv_ovf_i1_un = Opcode.Get(OpcodeValue.Conv_Ovf_I1_Un);
    public static readonly Opcode Conv_ovf_i2 = Opcode.Get(OpcodeValue.Conv_Ovf_I2);
    public static readonly Opcode Conv_ovf_i2_un = Opcode.Get(OpcodeValue.Conv_Ovf_I2_Un);
    public static readonly Opcode Conv_ovf_i4 = Opcode.Get(OpcodeValue.Conv_Ovf_I4);
    public static readonly Opcode Conv_ovf_i4_un = Opcode.Get(OpcodeValue.Conv_Ovf_I4_Un);
    public static readonly Opcode Conv_ovf_i8 = Opcode.Get(OpcodeValue.Conv_Ovf_I8);
    public static readonly Opcode Conv_ovf_i8_un = Opcode.Get(OpcodeValue.Conv_Ovf_I8_Un);
    public static readonly Opcode Conv_ovf_i_un = Opcode.Get(OpcodeValue.Conv_Ovf_I_Un);
    public static readonly Opcode Conv_ovf_u = Opcode.Get(OpcodeValue.Conv_Ovf_U);
    public static readonly Opcode Conv_ovf_u1 = Opcode.Get(OpcodeValue.Conv_Ovf_U1);
    public static readonly Opcode Conv_ovf_u1_un = Opcode.Get(OpcodeValue.Conv_Ovf_U1_Un);
    public static readonly Opcode Conv_ovf_u2 = Opcode.Get(OpcodeValue.Conv_Ovf_U2);
    public static readonly Opcode Conv_ovf_u2_un = Opcode.Get(OpcodeValue.Conv_Ovf_U2_Un);
    public static readonly Opcode Conv_ovf_u4 = Opcode.Get(OpcodeValue.Conv_Ovf_U4);
    public static readonly Opcode Conv_ovf_u4_un = Opcode.Get(OpcodeValue.Conv_Ovf_U4_Un);
    public static readonly Opcode Conv_ovf_u8 = Opcode.Get(OpcodeValue.Conv_Ovf_U8);
    public static readonly Opcode Conv_ovf_u8_un = Opcode.Get(OpcodeValue.Conv_Ovf_U8_Un);
    public static readonly Opcode Conv_ovf_u_un = Opcode.Get(OpcodeValue.Conv_Ovf_U_Un);
    public static readonly Opcode Conv_r4 = Opcode.Get(OpcodeValue.Conv_R4);
    public static readonly Opcode Conv_r8 = Opcode.Get(OpcodeValue.Conv_R8);
    public static readonly Opcode Conv_r_un = Opcode.Get(OpcodeValue.Conv_R_Un);
    public static readonly Opcode Conv_u = Opcode.Get(OpcodeValue.Conv_U);
    public static readonly Opcode Conv_u1 = Opcode.Get(OpcodeValue.Conv_U1);
    public static readonly Opcode Conv_u2 = Opcode.Get(OpcodeValue.Conv_U2);
    public static readonly Opcode Conv_u4 = Opcode.Get(OpcodeValue.Conv_U4);
    public static readonly Opcode Conv_u8 = Opcode.Get(OpcodeValue.Conv_U8);
    public static readonly Opcode Ldarg = Opcode.Get(OpcodeValue.Ldarg);
    public static readonly Opcode Ldarg_0 = Opcode.Get(OpcodeValue.Ldarg_0);
    public static readonly Opcode Ldarg_1 = Opcode.Get(OpcodeValue.Ldarg_1);
    public static readonly Opcode Ldarg_2 = Opcode.Get(OpcodeValue.Ldarg_2);
    public static readonly Opcode Ldarg_3 = Opcode.Get(OpcodeValue.Ldarg_3);
    public static readonly Opcode Ldarg_s = Opcode.Get(OpcodeValue.Ldarg_S);
    public static readonly Opcode Ldarga = Opcode.Get(OpcodeValue.Ldarga);
    public static readonly Opcode Ldarga_s = Opcode.Get(OpcodeValue.Ldarga_S);
    public static readonly Opcode Ldc_i4 = Opcode.Get(OpcodeValue.Ldc_I4);
    public static readonly Opcode Ldc_i4_0 = Opcode.Get(OpcodeValue.Ldc_I4_0);
    public static readonly Opcode Ldc_i4_1 = Opcode.Get(OpcodeValue.Ldc_I4_1);
    public static readonly Opcode Ldc_i4_2 = Opcode.Get(OpcodeValue.Ldc_I4_2);
    public static readonly Opcode Ldc_i4_3 = Opcode.Get(OpcodeValue.Ldc_I4_3);
    public static readonly Opcode Ldc_i4_4 = Opcode.Get(OpcodeValue.Ldc_I4_4);
    public static readonly Opcode Ldc_i4_5 = Opcode.Get(OpcodeValue.Ldc_I4_5);
    public static readonly Opcode Ldc_i4_6 = Opcode.Get(OpcodeValue.Ldc_I4_6);
    public static readonly Opcode Ldc_i4_7 = Opcode.Get(OpcodeValue.Ldc_I4_7);
    public static readonly Opcode Ldc_i4_8 = Opcode.Get(OpcodeValue.Ldc_I4_8);
    public static readonly Opcode Ldc_i4_m1 = Opcode.Get(OpcodeValue.Ldc_I4_M1);
    public static readonly Opcode Ldc_i4_s = Opcode.Get(OpcodeValue.Ldc_I4_S);
    public static readonly Opcode Ldc_r4 = Opcode.Get(OpcodeValue.Ldc_R4);
    public static readonly Opcode Ldc_r8 = Opcode.Get(OpcodeValue.Ldc_R8);
    public static readonly Opcode Ldloc_0 = Opcode.Get(OpcodeValue.Ldloc_0);
    public static readonly Opcode Ldloc_1 = Opcode.Get(OpcodeValue.Ldloc_1);
    public static readonly Opcode Ldloc_2 = Opcode.Get(OpcodeValue.Ldloc_2);
    public static readonly Opcode Ldloc_3 = Opcode.Get(OpcodeValue.Ldloc_3);
    public static readonly Opcode Ldloc_s = Opcode.Get(OpcodeValue.Ldloc_S);
    public static readonly Opcode Ldloca = Opcode.Get(OpcodeValue.Ldloca);
    public static readonly Opcode Ldloca_s = Opcode.Get(OpcodeValue.Ldloca_S);
    public static readonly Opcode Ldstr = Opcode.Get(OpcodeValue.Ldstr);
    public static readonly Opcode Stloc_0 = Opcode.Get(OpcodeValue.Stloc_0);
    public static readonly Opcode Stloc_1 = Opcode.Get(OpcodeValue.Stloc_1);
    public static readonly Opcode Stloc_2 = Opcode.Get(OpcodeValue.Stloc_2);
    public static readonly Opcode Stloc_3 = Opcode.Get(OpcodeValue.Stloc_3);
    public static readonly Opcode Stloc_s = Opcode.Get(OpcodeValue.Stloc_S);
    public static readonly Opcode Unbox = Opcode.Get(OpcodeValue.Unbox);
    public static readonly Opcode Unbox_any = Opcode.Get(OpcodeValue.Unbox_Any);
  }
}
