/*
 * Reads a managed string's characters straight from debuggee memory and shows them as a primitive
 * value with no children. GetValue builds the primitive from GetPresentationValue, which calls
 * GetStringValue on first use and keeps the text in a field. GetStringValue uses the array layout
 * of the type to find a 4-byte length and the first UTF-16 character.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using DebuggerOptions = Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.MemoryView
{
  public class MemoryViewStringReference : MemoryViewBaseReference
  {
    public MemoryViewStringReference(ulong address, string name, IObjectValueSource<CorEvaluationContext> parentSource, CorEvaluationContext context, 
      CorObjectAdaptor adaptor, ICorDebugProcess5 process, COR_TYPEID typeId, COR_TYPE_LAYOUT layout, ulong objectSize) 
        : base(address, name, parentSource, context, adaptor, process, typeId, layout, objectSize)
    {
    }

    /// <summary>
    /// Cached text; it stays null if a read throws, so the next call tries again.
    /// </summary>
    private string value;

    public override string GetPresentationValue()
    {
      if (value == null)
        value = GetStringValue();
      return value;
    }

    public override ObjectValue GetValue(ObjectPath path, DebuggerOptions.IEvaluationOptions options) =>
      ObjectValue.CreatePrimitive(this, ObjectPath.CreatePath(this), TypeName, 
        new ValuePresentation(GetPresentationValue(), null, StringPresentationKind.Array), ObjectValueFlags.Primitive);

    protected override ObjectValue[] OnGetChildren(ObjectPath path, int index, int count, CorEvaluationContext context) => new ObjectValue[] {};

    private unsafe string GetStringValue()
    {
      HResultsEx.AssertSucceeded(Process.GetArrayLayout(TypeId, out var layout), "GetArrayLayout fail");

      var lengthAddr = Address + layout.countOffset; // At String there are only one dimension
      var strAddr = Address + layout.firstElementOffset;

      uint len;
      UIntPtr read;
      var corProcess = Context.Session.CorProcess;
      
      // Reads exactly 4 bytes into len, the character count.
      HResultsEx.AssertSucceeded(corProcess.ReadMemory(lengthAddr, 4, (byte*) &len, &read), "ReadMemory");
      
      var bytes = new char[len];
      
      // Pinning the array lets ReadMemory write into it; each char is 2 bytes, so a length of 5
      // reads 10 bytes.
      fixed (char* addr = bytes)
      {
        HResultsEx.AssertSucceeded(corProcess.ReadMemory(strAddr, len * 2, (byte*) addr, &read), "ReadMemory failed");
      }
      return new string(bytes);
    }
  }
}
