/*
 * Queries the debuggee's managed heap: whether this is supported, information per type, and a page
 * of instances of a type given by CLR name, start index and count. Every query can be cancelled.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client.MemoryView
{
  [SuppressMessage("ReSharper", "ReviewNamingConventions")]
  public interface IHeapView
  {
    bool IsSupported { get; }
    IEnumerable<ManagedHeapTypeInfo> GetHeapTypeInformation(CancellationToken token);
    IEnumerable<IValue> GetInstances(string clrTypeName, int startIndex, int count, CancellationToken token);
  }
}
