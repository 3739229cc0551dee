/*
 * Drives a smart step-into toward a chosen call on a route of method names. InitSmartStepping must
 * be called first. Each time a step completes, the backtrace decides the next action: step another
 * line while still in the parent frame, finish back out of a call made on the way, or cancel once
 * the target is reached or the parent frame is lost. The route index that was last matched carries
 * over between steps.
 */
using System.Collections.Generic;
using Mono.Debugging.Backend;

namespace Mono.Debugging.Client
{
  public class DebuggerSmartStepIntoHelper
  {
    private string myParentFrameLocation;
    private List<string> myRoute;
    private int myRouteDestinationIndex;
    private long myThreadId;
    private int myCurrentVisitedRoutePoint;

    public void InitSmartStepping(
      List<string> route,
      int routeDestinationIndex,
      StackFrame parentFrame,
      long activeThreadId)
    {
      myRoute = route;
      myRouteDestinationIndex = routeDestinationIndex;
      myParentFrameLocation = parentFrame.SourceLocation.ToString();
      // A value of -1 means no route point has been matched yet, so the search starts at index 0.
      myCurrentVisitedRoutePoint = -1;
      myThreadId = activeThreadId;
      IsEnabled = true;
    }

    public void CancelSmartStepping()
    {
      myRoute = null;
      myRouteDestinationIndex = -1;
      myParentFrameLocation = null;
      myCurrentVisitedRoutePoint = -1;
      myThreadId = -1L;
      IsEnabled = false;
    }

    public bool IsEnabled { get; private set; }

    public bool ProcessSmartSteppingOnStepCompleted(
      Backtrace backtrace,
      long threadId,
      IDebuggerSession debuggerSession)
    {
      if (!IsEnabled)
        return false;
      // A step completing on a different thread cancels the whole operation.
      if (myThreadId != threadId)
      {
        CancelSmartStepping();
        return false;
      }

      var topFrame = backtrace.GetFrame(0);
      if (CheckReturnedToParentFrame(topFrame.SourceLocation.ToString()))
      {
        debuggerSession.StepLine();
        return true;
      }

      for (var frameInd = 1; frameInd < backtrace.FrameCount; ++frameInd)
      {
        var frame = backtrace.GetFrame(frameInd);
        if (frame.SourceLocation.ToString() == myParentFrameLocation)
        {
          // Only a frame called directly by the parent, one level below it, can be the target;
          // deeper frames are stepped out of with Finish.
          if (frameInd == 1 &&
              CheckVisitedTargetRoutePoint(topFrame.SourceLocation.MethodName))
          {
            CancelSmartStepping();
            return false;
          }

          debuggerSession.Finish();
          return true;
        }
      }

      // The parent frame is gone from the stack, so the route can no longer be followed.
      CancelSmartStepping();
      return false;
    }

    private bool CheckReturnedToParentFrame(string frameLocation) =>
      myParentFrameLocation == frameLocation;

    private bool CheckVisitedTargetRoutePoint(string currentFrameIdentifier)
    {
      // Searches only past the last match. For example, with route ["A","B","C"] and destination
      // 2, entering B sets the index to 1 and returns false, so the session finishes out of B;
      // entering C next sets it to 2 and returns true.
      for (var index = myCurrentVisitedRoutePoint + 1; index < myRoute.Count; ++index)
      {
        if (myRoute[index] == currentFrameIdentifier)
        {
          myCurrentVisitedRoutePoint = index;
          if (index >= myRouteDestinationIndex)
            return true;
          return false;
        }
      }

      return false;
    }
  }
}
