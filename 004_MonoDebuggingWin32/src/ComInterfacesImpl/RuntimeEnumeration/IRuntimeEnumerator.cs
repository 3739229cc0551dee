/*
 * Contract for anything that yields a sequence of runtime descriptions.
 */
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration
{
  public interface IRuntimeEnumerator
  {
    IEnumerable<RuntimeInfo> EnumerateRuntimeInfos();
  }
}
