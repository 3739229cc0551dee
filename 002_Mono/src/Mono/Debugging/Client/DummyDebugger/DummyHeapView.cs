/*
 * IsSupported has no setter and therefore reads false. Both heap queries throw
 * NotSupportedException, so callers must check IsSupported before asking for type information or
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Client.MemoryView;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyHeapView : IHeapView
  {
    public bool IsSupported { get; }

    public IEnumerable<ManagedHeapTypeInfo> GetHeapTypeInformation(CancellationToken token)
    {
      throw new NotSupportedException();
    }

    public IEnumerable<IValue> GetInstances(string clrTypeName, int startIndex, int count, CancellationToken token)
    {
      throw new NotSupportedException();
    }
  }
}
