using System.Collections.Generic;

namespace Mono.Debugging.Client.StepHelpers
{
  /// <summary>
  /// Abstract helper for solution managed smart step into feature.
  /// </summary>
  public interface IDebuggerSmartStepIntoHelper : IDebuggerStepHelper
  {
    /// <summary>
    /// Starts a smart step into along the given route of names. The index picks the route entry to
    /// stop at, so it is expected to lie within the list.
    /// </summary>
    void InitSmartStepInto(List<string> route, int routeDestinationIndex);
  }
}
