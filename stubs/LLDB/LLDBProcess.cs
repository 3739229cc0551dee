// Stand-in for the LLDB process that debugs the native side of a program in mixed mode: its end of
// the channel to the managed debugger, named after its process id. It reads the debug events the
// debugger writes, and sends the requests a test gives it and reads their answers.
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using JetBrains.Interop.WinApi;

namespace LLDB
{
  /// <summary>
  /// The channel's layout: the debug event at 0; a request's kind at 0x400 and the request at
  /// 0x408; the answer at 0x2000. Named events "-event", "-request" and "-answer" signal each.
  /// </summary>
  public class LLDBProcess : IDisposable
  {
    private static readonly TimeSpan ourTimeout = TimeSpan.FromSeconds(10);

    private readonly object myRequestLock = new object();
    private readonly MemoryMappedFile myMemory;
    private readonly MemoryMappedViewAccessor myView;
    private readonly EventWaitHandle myEventWritten;
    private readonly EventWaitHandle myRequestWritten;
    private readonly EventWaitHandle myAnswerWritten;

    public LLDBProcess(int processId)
    {
      var name = $"dotnet-debugger-lldb-{processId}";
      myMemory = MemoryMappedFile.CreateOrOpen(name, 0x4000);
      myView = myMemory.CreateViewAccessor();
      myEventWritten = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-event");
      myRequestWritten = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-request");
      myAnswerWritten = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-answer");
    }

    /// <summary>
    /// The next debug event written for LLDB; throws TimeoutException when none comes.
    /// </summary>
    public DEBUG_EVENT ReadEvent()
    {
      if (!myEventWritten.WaitOne(ourTimeout))
        throw new TimeoutException("No debug event came for LLDB");
      myView.Read(0, out DEBUG_EVENT debugEvent);
      return debugEvent;
    }

    /// <summary>
    /// True when a debug event is written within the time given.
    /// </summary>
    public bool HasEvent(TimeSpan wait) => myEventWritten.WaitOne(wait);

    /// <summary>
    /// Sends a request of the kind and waits for its answer; throws TimeoutException when none
    /// comes.
    /// </summary>
    public TAnswer Request<TRequest, TAnswer>(int kind, TRequest request) where TRequest : struct where TAnswer : struct
    {
      lock (myRequestLock)
      {
        myView.Write(0x408, ref request);
        myView.Write(0x400, kind);
        myRequestWritten.Set();
        if (!myAnswerWritten.WaitOne(ourTimeout))
          throw new TimeoutException($"No answer came to LLDB's {typeof(TRequest).Name}");
        myView.Read(0x2000, out TAnswer answer);
        return answer;
      }
    }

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
