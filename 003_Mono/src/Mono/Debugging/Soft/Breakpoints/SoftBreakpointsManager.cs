/*
 * Keeps the session's break events in four dictionaries under one lock. Insert records an event,
 * then Activate runs at once if the virtual machine exists, or later from ActivateBreakEvents.
 * Activate asks the runtime to report loads of the event's types and binds the types already
 * loaded. Binding creates breakpoint or exception requests and records each one in a reverse map,
 * so a hit request leads back to its event. Remove disables every request of an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Soft.TypeLoadHelp;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// The session's break events. Each is bound when a type it names loads, through a type-load
  /// request for its source file or exception type, and at once to the types already loaded: a line
  /// breakpoint at the first IL offset that the module's symbols give for its line in each method of
  /// the type, a catchpoint as an exception request for its type.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftBreakpointsManager : IBreakpointsManager
  {
    /// <summary>
    /// Guards all four dictionaries. Requests are created under it while binding, but the virtual
    /// machine lookups in Activate run outside it.
    /// </summary>
    private readonly object myLock = new object();
    /// <summary>
    /// Each event's info holds its status and the runtime requests bound for it.
    /// </summary>
    private readonly Dictionary<BreakEvent, BreakEventInfo<ModuleMirror>> myBreakEvents = new Dictionary<BreakEvent, BreakEventInfo<ModuleMirror>>();
    /// <summary>
    /// The reverse map from runtime request to event info, read by GetBreakEventInfo(EventRequest)
    /// when a request is hit.
    /// </summary>
    private readonly Dictionary<EventRequest, BreakEventInfo<ModuleMirror>> myRequests = new Dictionary<EventRequest, BreakEventInfo<ModuleMirror>>();
    private readonly Dictionary<BreakEvent, TypeLoadEventRequest> myTypeLoadRequests = new Dictionary<BreakEvent, TypeLoadEventRequest>();
    /// <summary>
    /// The handlers are wrapped so they already carry their event; only the status and message are
    /// passed at call time.
    /// </summary>
    private readonly Dictionary<BreakEvent, Action<BreakEventStatus, string>> myStatusHandlers = new Dictionary<BreakEvent, Action<BreakEventStatus, string>>();

    /// <summary>
    /// Set by the session container after construction, so it is null inside the constructor.
    /// </summary>
    [Injected]
    public SoftDebuggerSession Session { get; protected internal set; }

    /// <summary>
    /// Returns a copy, so callers can iterate it while events are added or removed.
    /// </summary>
    public ICollection<BreakEvent> BreakEvents
    {
      get
      {
        lock (myLock)
          return myBreakEvents.Keys.ToArray();
      }
    }

    /// <summary>
    /// Binding matches the line only; the column is stored in the LineBreakpoint and not read here.
    /// </summary>
    public void AddBreakpoint(Lifetime lifetime, IUserDebugPath fileName, int line, int column, bool isSolutionFile,
      bool isMultiMethodBreakpoint, Action<LineBreakpoint> beforeInsert, Action<LineBreakpoint, BreakEventStatus, string> statusChangedHandler)
    {
      var breakpoint = new LineBreakpoint(fileName, line, column);
      beforeInsert?.Invoke(breakpoint);
      // The wrapper hands the breakpoint to the caller's handler, and a null handler is simply not
      // called.
      Insert(breakpoint, (status, message) => statusChangedHandler?.Invoke(breakpoint, status, message));
    }

    public void AddCatchpoint(Lifetime lifetime, string exceptionName, bool includeSubclasses, bool justMyCode,
      Action<Catchpoint> beforeInsert, Action<Catchpoint, BreakEventStatus, string> statusChangedHandler)
    {
      var catchpoint = new Catchpoint(exceptionName, includeSubclasses, justMyCode);
      beforeInsert?.Invoke(catchpoint);
      Insert(catchpoint, (status, message) => statusChangedHandler?.Invoke(catchpoint, status, message));
    }

    /// <summary>
    /// Forgets the event and disables its type-load request and every request bound for it, all
    /// under one lock. Returns false for an event it does not hold.
    /// </summary>
    public bool Remove(BreakEvent breakEvent)
    {
      lock (myLock)
      {
        if (!myBreakEvents.TryGetValue(breakEvent, out var info))
          return false;
        myBreakEvents.Remove(breakEvent);
        myStatusHandlers.Remove(breakEvent);
        if (myTypeLoadRequests.TryGetValue(breakEvent, out var typeLoadRequest))
        {
          typeLoadRequest.Disable();
          myTypeLoadRequests.Remove(breakEvent);
        }
        foreach (var request in GetRequests(info))
        {
          request.Disable();
          myRequests.Remove(request);
        }
        return true;
      }
    }

    public BreakEventStatus GetStatus(BreakEvent breakEvent)
    {
      // An event not held, for example one already removed, reports Disconnected.
      return GetBreakEventInfo(breakEvent)?.Status ?? BreakEventStatus.Disconnected;
    }

    [CanBeNull]
    public BreakEventInfo<ModuleMirror> GetBreakEventInfo([NotNull] EventRequest request)
    {
      lock (myLock)
        return myRequests.TryGetValue(request, out var info) ? info : null;
    }

    [CanBeNull]
    public BreakEventInfo<ModuleMirror> GetBreakEventInfo([NotNull] BreakEvent breakEvent)
    {
      lock (myLock)
        return myBreakEvents.TryGetValue(breakEvent, out var info) ? info : null;
    }

    [NotNull]
    public IReadOnlyList<Catchpoint> GetCatchpoints()
    {
      lock (myLock)
        return myBreakEvents.Keys.OfType<Catchpoint>().ToArray();
    }

    /// <summary>
    /// Asks the runtime for the types of every break event; called once the runtime has started.
    /// </summary>
    public void ActivateBreakEvents()
    {
      // Iterates a snapshot of the events, since Activate takes the lock itself.
      foreach (var breakEvent in BreakEvents)
        Activate(breakEvent);
    }

    /// <summary>
    /// Binds the break events that name the type: line breakpoints in its source files, catchpoints
    /// on its name or on its generic type definition's.
    /// </summary>
    public void BindBreakEventsForType([NotNull] TypeMirror type, [NotNull] ModuleMirror module, [NotNull] IEnumerable<BreakEvent> breakEvents)
    {
      // Files are compared by short name only. BindBreakpoint then looks the breakpoint's path up
      // in the module's symbols and skips the type when they have no such document.
      var sourceFiles = type.GetSourceFiles().Select(file => new ShortName(file)).ToArray();
      foreach (var breakEvent in breakEvents)
      {
        var info = GetBreakEventInfo(breakEvent);
        // Events removed since the list was taken have no info and are skipped.
        if (info == null)
          continue;
        if (breakEvent is LineBreakpoint breakpoint && sourceFiles.Contains(breakpoint.FileName.ShortName))
          BindBreakpoint(breakpoint, info, type, module);
        // Comparing with the generic definition's name lets a catchpoint on "N.MyException`1" bind
        // a constructed type of it.
        if (breakEvent is Catchpoint catchpoint &&
            (catchpoint.ExceptionName == type.FullName || catchpoint.ExceptionName == type.GetGenericTypeDefinitionSafe().FullName))
          BindCatchpoint(catchpoint, info, type);
      }
    }

    /// <summary>
    /// The event is recorded before it is activated, so the binding steps find its info. With no
    /// virtual machine yet, it waits for ActivateBreakEvents.
    /// </summary>
    private void Insert(BreakEvent breakEvent, Action<BreakEventStatus, string> statusChangedHandler)
    {
      lock (myLock)
      {
        myBreakEvents[breakEvent] = new BreakEventInfo<ModuleMirror>(breakEvent);
        myStatusHandlers[breakEvent] = statusChangedHandler;
      }
      if (Session.VirtualMachine != null)
        Activate(breakEvent);
    }

    private void Activate(BreakEvent breakEvent)
    {
      var vm = Session.VirtualMachine;
      var builder = new TypeLoadFilterBuilder().WithBreakEvent(breakEvent);
      // An event that is neither kind binds nothing now and is left to its type-load request.
      IList<TypeMirror> loadedTypes = EmptyArray<TypeMirror>.Instance;
      if (breakEvent is LineBreakpoint breakpoint)
        loadedTypes = vm.GetTypesForSourceFile(breakpoint.FileName.ShortName.Name, false);
      if (breakEvent is Catchpoint catchpoint)
      {
        builder.WithTypeNames(catchpoint.ExceptionName);
        loadedTypes = vm.GetTypes(catchpoint.ExceptionName, false);
      }
      // When Build returns null, no type-load request is stored, but types already loaded are
      // still bound below.
      var typeLoadRequest = builder.Build(vm);
      if (typeLoadRequest != null)
      {
        lock (myLock)
          myTypeLoadRequests[breakEvent] = typeLoadRequest;
      }
      // Each type already loaded is bound with this event alone, through the same path a later
      // type load takes.
      foreach (var type in loadedTypes)
        BindBreakEventsForType(type, type.Module, new[] { breakEvent });
    }

    private void BindBreakpoint(LineBreakpoint breakpoint, BreakEventInfo<ModuleMirror> info, TypeMirror type, ModuleMirror module)
    {
      // A module whose symbols lack the breakpoint's file gives no document, and nothing is bound
      // in this type.
      var document = Session.AppDomainsManager.GetOrCreateModuleInfo(module).Symbols.GetDocument(breakpoint.FileName);
      if (document == null)
        return;
      // Keyed by the metadata token as uint so that symbol methods can be matched to this type's
      // methods by token.
      var methodsByToken = type.GetMethods().ToDictionary(method => (uint)method.MetadataToken);
      foreach (var symbolMethod in document.GetMethodsFromLine(breakpoint.Line))
      {
        var offsets = symbolMethod.SequencePoints
          .Where(point => !point.IsHidden && point.StartLine == breakpoint.Line && point.Document.URL.Equals(document.URL))
          .Select(point => point.Offset)
          .ToArray();
        // Methods with no such point, or whose token is not in this type, are skipped.
        if (offsets.Length == 0 || !methodsByToken.TryGetValue(symbolMethod.Token, out var method))
          continue;
        var offset = offsets.Min();
        lock (myLock)
        {
          // A type can be bound twice, once on activation and again when its load is reported; the
          // same method and offset is never requested twice.
          if (info.BindingBreakEvents.OfType<SoftDebuggerBindingBreakpointRequest>().Any(b => b.Method == method && b.Offset == offset))
            continue;
          var request = Session.VirtualMachine.CreateBreakpointRequest(method, offset);
          request.Enable();
          info.BindingBreakEvents.Add(new SoftDebuggerBindingBreakpointRequest(request, method, offset));
          myRequests[request] = info;
        }
        // The status handler is called outside the lock, once for each new binding.
        OnStatusChanged(breakpoint, $"Bound in {method.FullName} at IL offset {offset}");
      }
    }

    private void BindCatchpoint(Catchpoint catchpoint, BreakEventInfo<ModuleMirror> info, TypeMirror type)
    {
      lock (myLock)
      {
        // At most one exception request is made per exception type for each catchpoint.
        if (info.BindingBreakEvents.OfType<SoftDebuggerBindingCatchpointRequest>().Any(b => b.Type == type))
          return;
        // First-chance throws only: the session's own request reports the ones no handler catches.
        var request = Session.VirtualMachine.CreateExceptionRequest(type, true, false);
        request.IncludeSubclasses = catchpoint.IncludeSubclasses;
        request.Enable();
        info.BindingBreakEvents.Add(new SoftDebuggerBindingCatchpointRequest(request, type));
        myRequests[request] = info;
      }
      OnStatusChanged(catchpoint, $"Bound to {type.FullName}");
    }

    /// <summary>
    /// The handler is looked up under the lock and called outside it; an event already removed has
    /// no handler, and nothing is called.
    /// </summary>
    private void OnStatusChanged(BreakEvent breakEvent, string message)
    {
      Action<BreakEventStatus, string> handler;
      lock (myLock)
        myStatusHandlers.TryGetValue(breakEvent, out handler);
      handler?.Invoke(GetStatus(breakEvent), message);
    }

    /// <summary>
    /// Lists the runtime requests behind both kinds of binding lazily; bindings of any other kind
    /// give nothing.
    /// </summary>
    private static IEnumerable<EventRequest> GetRequests(BreakEventInfo<ModuleMirror> info)
    {
      foreach (var binding in info.BindingBreakEvents)
      {
        if (binding is SoftDebuggerBindingBreakpointRequest breakpoint)
          yield return breakpoint.Request;
        if (binding is SoftDebuggerBindingCatchpointRequest catchpoint)
          yield return catchpoint.Request;
      }
    }
  }
}
