using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// A break event with the bindings the backend made for it in the modules of the program.
  /// </summary>
  public class BreakEventInfo<TModule>
  {
    public BreakEventInfo([NotNull] BreakEvent breakEvent)
    {
      BreakEvent = breakEvent;
    }

    [NotNull]
    public BreakEvent BreakEvent { get; }

    [NotNull]
    public List<BindingBreakEvent> BindingBreakEvents { get; } = new List<BindingBreakEvent>();

    public BreakEventStatus Status => BindingBreakEvents.Count > 0 ? BreakEventStatus.Bound : BreakEventStatus.NotBound;
  }
}
