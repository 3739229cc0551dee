/*
 * Reconstructs logical async call chains from a list of physical stack frames. GetAsyncFrames
 * keeps the frames a subclass recognises as state machine MoveNext methods and takes each one's
 * receiver. CalculateStateMachines then follows the builder's task continuations to the state
 * machines awaiting it, and each one becomes an AsyncStackFrame numbered after the physical
 * frames. The enumeration is lazy and checks the cancellation token between steps, and evaluator
 * or value errors end a chain instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Backend.CallStacks.Async
{
  public abstract class AsyncFramesProviderBase<TFrame, TContext, TType, TValue> : IAsyncFramesProvider<TFrame> 
    where TContext : EvaluationContext
    where TType : class
    where TValue : class
  {
    [Injected]
    public IObjectValueAdaptor<TContext, TType, TValue> Adaptor { get; protected internal set; }
    
    /// <summary>
    /// Session and FrameServices are passed into every AsyncStackFrame this provider creates.
    /// </summary>
    [Injected]
    public IDebuggerSessionInternal Session { get; protected internal set; }
    
    [Injected]
    public IStackFrameServicesFacade<TFrame> FrameServices { get; protected internal set; }
    
    protected ILogger Logger { get; }

    public AsyncFramesProviderBase(ILogger logger)
    {
      Logger = logger;
    }

    public IEnumerable<AsyncStackFrame<TFrame>> GetAsyncFrames(IReadOnlyList<StackFrame<TFrame>> physicalFrames,
      CancellationToken cancellationToken)
    {
      if (physicalFrames.IsEmpty())
        yield break;

      // Async frames are numbered after the physical ones, on across every MoveNext frame's chain.
      var asyncIndex = 0;
      for (var frameIndex = 0; frameIndex < physicalFrames.Count; frameIndex++)
      {
        cancellationToken.ThrowIfCancellationRequested();
        var frame = physicalFrames[frameIndex];
        // A subclass decides which frames qualify; only those carry a state machine to start the
        // walk from.
        if (!IsFrameMoveNextMethod(frame))
          continue;

        var ctx = CreateEvaluationContext(frame);
        var thisRef = ((IFramePhysicalAdapter<TValue>)frame.PhysicalAdapter).GetThis();
        // Without a receiver there is no state machine to read, so this frame contributes no async
        // frames.
        if (thisRef == null)
          continue;

        foreach (var stateMachine in CalculateStateMachines(thisRef, ctx))
        {
          cancellationToken.ThrowIfCancellationRequested();
          // Example: with 5 physical frames and two MoveNext chains yielding 2 and 1 awaiters, the
          // indices produced are 5, 6 and 7 in frame order.
          yield return new AsyncStackFrame<TFrame>(frame, physicalFrames.Count + asyncIndex++, stateMachine, FrameServices, Session);
        }
      }
    }

    protected abstract bool IsFrameMoveNextMethod(StackFrame<TFrame> frame);

    /// <summary>
    /// Caps how many continuation hops are followed while searching for the next state machine, so
    /// a long or cyclic wrapper chain cannot loop forever.
    /// </summary>
    private const int AsyncChainDepthLimit = 100;

    protected abstract TContext CreateEvaluationContext(IStackFrame<TFrame> frame);

    /// <summary>
    /// Yields one holder per awaiting state machine, starting with the one that awaits
    /// originStateMachine and moving outward. The visited set ends the walk if a state machine
    /// reappears. A null task, a missing continuation or an evaluation error also ends it.
    /// </summary>
    private IEnumerable<AsyncStateMachineHolder<TValue>> CalculateStateMachines(IValueReference<TValue> originStateMachine,
      TContext ctx)
    {
      var options = ctx.Options;
      var visitedStateMachines = new HashSet<IValueReference<TValue>>();
      while (originStateMachine != null && !visitedStateMachines.Contains(originStateMachine))
      {
        int parsedIndex;
        IFieldValueReference<TValue> indexRef;
        try
        {
          visitedStateMachines.Add(originStateMachine);
          
          var builderRef = originStateMachine.AsObjectSafe(options)?.GetInstanceFieldReference("<>t__builder");
          // If it is NPE, we probably call overriden method of base state machine, so use base builder
          // e.g. Console Application
          builderRef = builderRef?.AsObjectSafe(options)?.GetInstanceFieldReference("m_builder") ?? builderRef;
          var taskRef = builderRef?.AsObjectSafe(options)?.GetInstanceFieldReference("m_task");
          // With no task field, continue re-enters the while test, which now fails because this
          // state machine was just marked visited, so the walk ends.
          if (taskRef == null)
            continue;

          // A task that is still null has no awaiter to follow.
          if (taskRef.IsNull(options)) yield break;
          IValueReference<TValue> continuation = taskRef.AsObjectSafe(options)?.GetInstanceFieldReference("m_continuationObject", true);

          // Cleared so that, if no state machine turns up within the hop limit, the check after
          // the loop stops the walk.
          originStateMachine = null;
          for (var i = 0; i < AsyncChainDepthLimit; i++)
          {
            var continuationObject = continuation?.AsObjectSafe(options);
            if (continuationObject == null)
              break;

            // Two field names and then a StateMachine property are tried, so several continuation
            // wrapper shapes are recognised.
            var sm = continuationObject.GetInstanceFieldReference(new[] { "m_stateMachine", "StateMachine" }, true)
                     ?? continuationObject.GetInstancePropertyReference("StateMachine", true);

            if (sm != null)
            {
              originStateMachine = sm;
              break;
            }


            // A delegate's _target leads to the object it closes over; when that field is null,
            // the Target property is tried instead.
            IValueReference<TValue> target = continuationObject.GetInstanceFieldReference("_target", true);
            if (target != null)
            {
              if (target.IsNull(options))
                target = continuationObject.GetInstancePropertyReference("Target", true);
              continuation = target;
              continue;
            }

            // Otherwise one level is unwrapped through m_continuation, m_continuationObject or
            // m_action, in that order. An object with none of them ends the search.
            var continuationRef = continuationObject.GetInstanceFieldReference("m_continuation", true);
            if (continuationRef != null)
            {
              continuation = continuationRef;
              continue;
            }

            var continuationObj = continuationObject.GetInstanceFieldReference("m_continuationObject", true);
            if (continuationObj != null)
            {
              continuation = continuationObj;
              continue;
            }


            var actionRef = continuationObject.GetInstanceFieldReference("m_action", true);
            if (actionRef == null)
              break;

            continuation = actionRef;

          }

          if (originStateMachine == null)
            yield break;
        }
        catch (EvaluatorException)
        {
          // Evaluation failures end the chain without logging; holders already yielded to the
          // caller remain in use.
          yield break;
        }
        catch (ValueException)
        {
          yield break;
        }
        catch (Exception e)
        {
          // Unexpected errors are logged before the chain ends.
          Logger.Error(e, "Failed to get AsyncStateMachineHolder");
          yield break;
        }

        // A missing or non-primitive <>1__state field leaves parsedIndex at -1.
        parsedIndex = -1;
        indexRef = originStateMachine.AsObjectSafe(options)?.GetInstanceFieldReference("<>1__state", true);
        var primitive = indexRef?.GetExactPrimaryRoleSafe<TValue, IPrimitiveValueRole>(options);
        if (primitive != null)
          parsedIndex = Convert.ToInt32(primitive.GetPrimitive() ?? -1);

        // The yielded holder's state machine also serves as the origin for the next pass of the
        // while loop.
        yield return new AsyncStateMachineHolder<TValue>(originStateMachine, parsedIndex);
      }
    }
  }
}
