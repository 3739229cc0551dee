/*
 * Keeps a per-thread text log of stepping messages in a dictionary keyed by thread id. DumpLog
 * returns that text and discards it, and returns an empty string if nothing was logged for the
 * thread.
 */
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Client.Steppers
{
  public class StepLogger
  {
    private readonly Dictionary<long, StringBuilder> myLogWriters = new Dictionary<long, StringBuilder>();

    public void Log(long threadId, string message)
    {
      myLogWriters.GetOrCreateValue(threadId, () => new StringBuilder()).AppendLine(message);
    }

    public string DumpLog(long threadId)
    {
      var result = myLogWriters.TryGetValue(threadId)?.ToString();
      result ??= string.Empty;
      Clear(threadId);
      return result;
    }

    public void Clear(long threadId)
    {
      myLogWriters.Remove(threadId);
    }
  }
}
