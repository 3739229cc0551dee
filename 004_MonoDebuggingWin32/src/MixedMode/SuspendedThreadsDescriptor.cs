/*
 * Immutable list of threads suspended together. Plus returns a new list with the other
 * descriptor's threads first, then this one's.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mono.Debugging.Win32.MixedMode;

public readonly record struct SuspendedThreadsDescriptor(IReadOnlyList<ThreadIdAndHandle> SuspendedThreads)
{
    public SuspendedThreadsDescriptor Plus(SuspendedThreadsDescriptor other)
    {
        return new(other.SuspendedThreads.Concat(SuspendedThreads).ToList());
    }
}
