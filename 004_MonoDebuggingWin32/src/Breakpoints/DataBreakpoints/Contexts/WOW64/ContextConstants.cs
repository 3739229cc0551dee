/*
 * Mirrors the native WOW64 x87 floating-point save area for marshalling, with size constants
 * shared by 32-bit context layouts.
 */
namespace Mono.Debugging.Win32.Breakpoints.DataBreakpoints.Contexts.WOW64
{
	using System.Runtime.InteropServices;

	public static class ContextConstants
	{
		public const int WOW64_MAXIMUM_SUPPORTED_EXTENSION = 512;
		public const int WOW64_SIZE_OF_80387_REGISTERS = 80;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 16)]
	public struct WOW64_FLOATING_SAVE_AREA
	{
		uint ControlWord;
		uint StatusWord;
		uint TagWord;
		uint ErrorOffset;
		uint ErrorSelector;
		uint DataOffset;
		uint DataSelector;
		/// <summary>
		/// Marshals as exactly 80 inline bytes; any other size shifts Cr0NpxState.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = ContextConstants.WOW64_SIZE_OF_80387_REGISTERS)]
		byte[] RegisterArea;
		uint Cr0NpxState;
	}
}
