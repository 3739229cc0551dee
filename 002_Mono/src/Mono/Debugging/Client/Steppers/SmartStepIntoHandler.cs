using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.Steppers;

/// <summary>
/// Stateful across steps: BeforeSmartStepInto arms it, and any stop, thread change or lost parent
/// frame disarms it through Cancel.
/// </summary>
public abstract class SmartStepIntoHandler<TThread, TAfterStepState, TStepContext>
  : IStepListener<TThread, TStepContext>
  , IStepHandler<TThread, TAfterStepState, TStepContext>
  where TThread : class
  where TAfterStepState : AfterStepState<TThread, TStepContext>
  where TStepContext : StepContext<TThread>
{
  private readonly IDebuggerSession mySession;
  private readonly ILogger myLogger;
  private uint myParentFrameToken;
  private string myParentFrameIdentifier;
  private uint myParentFrameMaxIlOffset;
  private List<SmartStepIntoElement> myMethodTokensRoute;
  private int myRouteDestinationIndex;
  private long myThreadId;
  // Handler visits apply of route elements, this field represents current visited point of route.
  private int myCurrentVisitedRoutePoint;
  private int myCallStackFrameCount;

  // We are not planning to refactor token checking as well. For correct step into algorithm we should
  // check that we are in the correct frame by checking MetadataToken(this one is too) and by link between
  // functions in child. So we will still prefer some strings in this part of code.
  private bool IsEnabled { get; set; }

  protected SmartStepIntoHandler(IDebuggerSession session, ILogger logger)
  {
    mySession = session;
    myLogger = logger;
  }

  public void BeforeStepInto(TStepContext stepContext)
  {
  }

  public void BeforeStepOut(TStepContext stepContext)
  {
  }

  public void BeforeStepOver(TStepContext stepContext)
  {
  }

  /// <inheritdoc />
  /// <param name="smartStepIntoInfo">
  /// Information about calculated smart step into route is required route input.
  /// We use route to decide in which frame we should step out to get to the destination frame and stop.
  /// Before usage route there is a check that current method token and identifier mass with first element of route.
  /// 
  /// We also need Children data to make sure that we are in the right frame. If current frame is not in children set,
  /// debugger cancel smart step into and continue stepping in the current line.
  /// </param>
  public void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
  {
    var thread = mySession.ActiveThread;
    
    myMethodTokensRoute = smartStepIntoInfo.Route;
    myRouteDestinationIndex = smartStepIntoInfo.TargetIndex;
    myParentFrameToken = smartStepIntoInfo.CalleeMethodToken;
    myParentFrameIdentifier = smartStepIntoInfo.CalleeMethodIdentifier;
    myParentFrameMaxIlOffset = smartStepIntoInfo.CalleeMethodMaxIlOffset;
    myCurrentVisitedRoutePoint = -1;
    // Recorded so stepping stays in the parent only while stack depth is unchanged.
    myCallStackFrameCount = thread.CallStack.FrameCount;
    myThreadId = thread.Id;
    IsEnabled = true;
  }

  public void OnDebuggerBreak()
  {
    // Any debugger break ends a smart step-into in progress, so stale route state never applies to
    // a later step.
    Cancel();
  }

  private void Cancel()
  {
    // Resets every field to its disarmed value; -1 ids and indexes never match real values.
    myMethodTokensRoute = null;
    myRouteDestinationIndex = -1;
    myParentFrameToken = default;
    myParentFrameIdentifier = null;
    myParentFrameMaxIlOffset = default;
    myCurrentVisitedRoutePoint = -1;
    myCallStackFrameCount = 0;
    myThreadId = -1;
    IsEnabled = false;
  }

  /// <summary>
  /// Highest priority, so it decides before the frame filters and the step-through handlers.
  /// </summary>
  public int Priority => int.MaxValue;

  public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState? initialSteppingState)
  {
    if (!IsEnabled)
      return StepHandleResult.ContinueBreaking;
    myLogger.Trace($"Smart step into handler is enabled");

    var currentThreadId = state.GetThreadId();
    // A step event from another thread ends the operation, because the route belongs to the thread
    // that started it.
    if (myThreadId != currentThreadId)
    {
      myLogger.Trace(
        $"Received event from different thread (started on {myThreadId}, current - {currentThreadId}), break smart step into");
      Cancel();
      return StepHandleResult.ContinueBreaking;
    }

    var stackFrames = state.EnumerateCallStackElements();
    var topFrame = stackFrames.FirstOrDefault();
    if (topFrame == null)
    {
      myLogger.Trace(
        $"Call stack doesn't contain managed frames, cancel smart step into"
      );
      Cancel();
      return StepHandleResult.ContinueBreaking;
    }

    if (IsParentFrame(topFrame))
    {
      myLogger.Trace(
        $"Current frame {topFrame} is parent frame, continue stepping"
      );

      // If parent frame has expired just break debugger. Otherwise continue to step into through frames.
      if (!ParentFrameHasExpired(topFrame) && state.CallStackFrameCount == myCallStackFrameCount)
        return StepHandleResult.StepInto;

      OnParentFrameExpired();
      return StepHandleResult.ContinueBreaking;
    }

    var index = 0;
    // The search starts below the top frame, so index is the depth of the parent: 1 means the top
    // frame is its direct callee.
    foreach (var callStackElementShortInfo in stackFrames.Skip(1))
    {
      index++;
      if (IsParentFrame(callStackElementShortInfo))
      {
        myLogger.Trace(
          $"Frame {callStackElementShortInfo} with index {index} is parent frame"
        );

        if (ParentFrameHasExpired(callStackElementShortInfo))
        {
          OnParentFrameExpired();
          return StepHandleResult.ContinueBreaking;
        }

        // Stop only when directly inside the parent and the top frame completes the route; deeper
        // frames are stepped out of toward the parent.
        if (index == 1 && CheckVisitedTargetRoutePoint(topFrame))
        {
          myLogger.Trace("Found target frame, stopping");
          Cancel();
          return StepHandleResult.ContinueBreaking;
        }

        myLogger.Trace($"Parent frame is on depth {index} > 1, do step out");
        return StepHandleResult.StepOut;
      }
    }

    // We didn't find the frame in call stack, which childs set contains.
    // Try to figure out where we are.
    myLogger.Trace("Didn't find the parent frame in stack, stop smart step into");
    // The parent is gone from the stack, so the route can no longer be followed.
    Cancel();
    return StepHandleResult.ContinueBreaking;
  }


  private bool IsParentFrame(CallStackElementShortInfo callStackElementShortInfo)
    => myParentFrameToken == callStackElementShortInfo.MetadataToken
       && myParentFrameIdentifier == callStackElementShortInfo.Identifier;

  /// <summary>
  /// Reaching the callee's max IL offset means the parent has moved past every candidate call. With
  /// max 40, offset 40 or more counts as expired.
  /// </summary>
  private bool ParentFrameHasExpired(CallStackElementShortInfo callStackElementShortInfo)
    => myParentFrameMaxIlOffset <= callStackElementShortInfo.IlOffset;


  private void OnParentFrameExpired()
  {
    myLogger.Trace($"Parent frame is expired, cancel smart step into.");
    Cancel();
  }

  /// <summary>
  /// Check that on this step we are visit target point of smart step into route or not.
  /// </summary>
  /// <param name="stackElementShortInfo">Short info about current call stack element.</param>
  /// <returns>
  /// <c>True</c>, if we visited route point.
  /// In this case we should stop step into and stop on the selected symbol.
  /// <c>False</c>, if we need to continue stepping.
  /// </returns>
  private bool CheckVisitedTargetRoutePoint(CallStackElementShortInfo stackElementShortInfo)
  {
    // If the last visited point is just before the destination, the current callee is taken to be
    // the target. With target index 2, visited point 1 returns true.
    if (myCurrentVisitedRoutePoint == myRouteDestinationIndex - 1)
      return true;

    // Only points after the last visit are searched, so the route advances forward and never
    // matches an earlier element again.
    for (var i = myCurrentVisitedRoutePoint + 1; i < myMethodTokensRoute.Count; i++)
    {
      // Method name can be a lambda, that's why we also check for symbol.Token.
      if (myMethodTokensRoute[i].MethodName == stackElementShortInfo.Identifier
          || myMethodTokensRoute[i].MetadataToken == stackElementShortInfo.MetadataToken)
      {
        myCurrentVisitedRoutePoint = i;
        // A match at or past the destination stops stepping; an earlier match records progress and
        // keeps stepping.
        if (i >= myRouteDestinationIndex)
          return true;
        return false;
      }
    }

    return false;
  }
}
