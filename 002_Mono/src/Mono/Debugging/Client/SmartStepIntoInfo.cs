using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The calls on the current line that a smart step into can enter (the route, in IL order), where
  /// the program stands in it, the chosen one, and the method that makes the calls.
  /// </summary>
  public class SmartStepIntoInfo
  {
    public SmartStepIntoInfo(int currentIndex, int targetIndex, [NotNull] List<SmartStepIntoElement> route,
      uint calleeMethodToken, [CanBeNull] string calleeMethodIdentifier, uint calleeMethodMaxIlOffset)
    {
      CurrentIndex = currentIndex;
      TargetIndex = targetIndex;
      Route = route;
      CalleeMethodToken = calleeMethodToken;
      CalleeMethodIdentifier = calleeMethodIdentifier;
      CalleeMethodMaxIlOffset = calleeMethodMaxIlOffset;
    }

    public int CurrentIndex { get; }

    public int TargetIndex { get; set; }

    [NotNull]
    public List<SmartStepIntoElement> Route { get; }

    public uint CalleeMethodToken { get; }

    [CanBeNull]
    public string CalleeMethodIdentifier { get; }

    /// <summary>
    /// The IL offset where the line's code ends in the calling method.
    /// </summary>
    public uint CalleeMethodMaxIlOffset { get; }

    /// <summary>
    /// The part of the route from start on, count elements long; the indexes count from its start.
    /// </summary>
    [NotNull]
    public SmartStepIntoInfo GetSubInfo(int start, int count)
    {
      return new SmartStepIntoInfo(CurrentIndex - start, TargetIndex - start, Route.GetRange(start, count),
        CalleeMethodToken, CalleeMethodIdentifier, CalleeMethodMaxIlOffset);
    }
  }
}
