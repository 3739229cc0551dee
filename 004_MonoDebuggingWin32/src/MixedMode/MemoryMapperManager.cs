using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using JetBrains.Interop.WinApi;
using Mono.Debugging.Win32.ThreadContexts;

namespace Mono.Debugging.Win32.MixedMode
{
  /// <summary>
  /// The channel to LLDB: memory shared by name with the LLDB process, and named events. The
  /// debugger writes debug events for LLDB at EventOffset and sets the event signal; LLDB writes a
  /// request's kind at RequestKindOffset and the request at RequestOffset and sets the request
  /// signal; the answer goes to AnswerOffset with the answer signal.
  /// </summary>
  public class MemoryMapperManager : IDisposable
  {
    public const int EventOffset = 0;
    public const int RequestKindOffset = 0x400;
    public const int RequestOffset = 0x408;
    public const int AnswerOffset = 0x2000;
    public const int Size = 0x4000;

    private readonly MemoryMappedFile myMemory;
    private readonly MemoryMappedViewAccessor myView;
    private readonly EventWaitHandle myEventWritten;
    private readonly EventWaitHandle myRequestWritten;
    private readonly EventWaitHandle myAnswerWritten;

    public MemoryMapperManager(int lldbProcessId)
    {
      var name = GetName(lldbProcessId);
      myMemory = MemoryMappedFile.CreateOrOpen(name, Size);
      myView = myMemory.CreateViewAccessor();
      myEventWritten = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-event");
      myRequestWritten = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-request");
      myAnswerWritten = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-answer");
    }

    public static string GetName(int lldbProcessId) => $"dotnet-debugger-lldb-{lldbProcessId}";

    public void WriteEventToBeProcessedByLldb(DEBUG_EVENT ev)
    {
      myView.Write(EventOffset, ref ev);
      myEventWritten.Set();
    }

    /// <summary>
    /// Waits for LLDB's next request and returns its kind; null when cancelled first.
    /// </summary>
    public int? WaitForRequest(CancellationToken cancellation)
    {
      if (WaitHandle.WaitAny(new[] { myRequestWritten, cancellation.WaitHandle }) != 0)
        return null;
      return myView.ReadInt32(RequestKindOffset);
    }

    public T ReadRequest<T>() where T : struct
    {
      myView.Read(RequestOffset, out T request);
      return request;
    }

    public void SetAnswer<T>(T answer) where T : struct
    {
      myView.Write(AnswerOffset, ref answer);
      myAnswerWritten.Set();
    }

    public void SetAnswerContext<T>(T context) where T : struct, IContext => SetAnswer(context);

    public void Dispose()
    {
      myView.Dispose();
      myMemory.Dispose();
      myEventWritten.Dispose();
      myRequestWritten.Dispose();
      myAnswerWritten.Dispose();
    }
  }
}
