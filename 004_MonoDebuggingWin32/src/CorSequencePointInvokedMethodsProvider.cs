/*
 * Builds the smart-step-into list, which is the set of calls made by the statement at the current
 * instruction pointer. CorSmartStepIntoProvider maps the active frame's IP to its sequence point.
 * It picks the highest-priority invoked-methods provider that accepts the document, and that
 * provider scans the IL between this sequence point and the next one for call, callvirt and
 * newobj. Each call token is resolved with a generic decode context built from the current method,
 * then turned into an element by TryCreateElement. A method that must stop list building makes the
 * whole list null. The list is wrapped in a SmartStepIntoInfo that records the index of the first
 * call at or after the IP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;
using static JetBrains.Metadata.IL.OpcodeValue;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Base for the providers that scan a statement's IL; derived classes supply the priority, the
  /// document test and the scan itself.
  /// </summary>
  public abstract class CorSequencePointInvokedMethodsProviderBase : ICorSequencePointInvokedMethodsProvider
  {
    [Injected]
    protected internal IEnumerable<IAdditionalDebuggerHiddenProvider> DebuggerHiddenProviders
    {
      get => myDebuggerHiddenProviders;
      // ToList builds the list once, so later reads don't enumerate the injected sequence again.
      protected set => myDebuggerHiddenProviders = value.ToList();
    }

    /// <summary>
    /// Providers are tried in descending Priority, and the first one whose IsApplicable returns
    /// true is used.
    /// </summary>
    public abstract int Priority { get; }
    public virtual bool IgnoreHiddenSequencePoints => false;

    public abstract bool IsApplicable(IManagedSymbolDocument symbolDocument);

    /// <summary>
    /// Setting shouldBreakSmartStepInto makes CorSmartStepIntoProvider drop the returned list and
    /// report null.
    /// </summary>
    public abstract List<SmartStepIntoElement> GetSmartStepIntoElements(
      ICorDebugFunction function, 
      uint startIp, 
      uint endIp, 
      IMetadataMethod metadataMethod, 
      IMetadataAssemblyInternals metadata, 
      TypeDecodeContext decodeContext, 
      out bool shouldBreakSmartStepInto);

    private List<IAdditionalDebuggerHiddenProvider> myDebuggerHiddenProviders;
  }

  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorSequencePointInvokedMethodsProvider : CorSequencePointInvokedMethodsProviderBase
  {
    private readonly ILogger myLogger;

    public CorSequencePointInvokedMethodsProvider(ILogger logger)
    {
      myLogger = logger;
    }

    /// <summary>
    /// Priority 0 lets any provider with a higher priority that accepts the same document be chosen
    /// first.
    /// </summary>
    public override int Priority => 0;

    public override bool IsApplicable(IManagedSymbolDocument symbolDocument)
    {
      // F# documents are declined, so another provider must handle them or no list is built.
      return symbolDocument.LanguageId != Languages.FSharp;
    }

    public override List<SmartStepIntoElement> GetSmartStepIntoElements(
      ICorDebugFunction function,
      uint startIp,
      uint endIp,
      IMetadataMethod metadataMethod,
      IMetadataAssemblyInternals metadata,
      TypeDecodeContext decodeContext,
      out bool shouldBreakSmartStepInto)
    {
      // Stays false unless TryCreateElement asks to stop, so a normal scan reports a usable list.
      shouldBreakSmartStepInto = false;

      var methods = new List<SmartStepIntoElement>();

      foreach (var instruction in function.EnumerateILInstructions(startIp, endIp))
      {
        switch (instruction.Code.Value)
        {
          // Only these three opcodes make elements; every other instruction in the range is
          // ignored.
          case Call:
          case Callvirt:
          case Newobj:
            try
            {
              // The operand is the callee's method token; decodeContext may be null when
              // GetDecodeContext failed.
              var method = metadata.GetMethodFromToken((MetadataToken)instruction.Operand, decodeContext);
              if (!CorSmartStepIntoProvider.TryCreateElement(method, instruction,
                    myLogger, DebuggerHiddenProviders, out var element))
              {
                // The partial list is returned, but the flag makes the caller discard it.
                shouldBreakSmartStepInto = true;
                return methods;
              }

              // A null element means the token resolved to no method; that call is skipped and the
              // scan goes on.
              if (element == null) continue;
              methods.Add(element);
            }
            catch (Exception ex)
            {
              // A failure on one call is logged and only that call is left out.
              myLogger.Error(ex);
            }

            break;
        }
      }

      return methods;
    }
  }
  
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorSmartStepIntoProvider : SmartStepIntoProvider
  {
    private CorDebuggerSession myCorDebuggerSession;
    private IEnumerable<ICorSequencePointInvokedMethodsProvider> myInvokedMethodsProviders;

    public CorSmartStepIntoProvider([NotNull] ILogger logger, [NotNull] CorDebuggerSession session,
      [CanBeNull] IExpressionRangeProvider rangeProvider = null)
      : base(logger, rangeProvider)
    {
      myCorDebuggerSession = session;
    }

    [Injected]
    protected internal IEnumerable<ICorSequencePointInvokedMethodsProvider> InvokedMethodsProviders
    {
      get => myInvokedMethodsProviders;
      // The descending order is what lets FirstOrDefault in GetSmartStepIntoElements pick the
      // highest-priority applicable provider.
      protected set => myInvokedMethodsProviders = value.OrderByDescending(x => x.Priority).ToList();
    }

    public override SmartStepIntoInfo GetSmartStepIntoInfo(long threadId)
    {
      CorDebuggerThread corDebuggerThread = myCorDebuggerSession.ThreadsManager.GetThreadById(threadId)
                                            ?? throw new InvalidOperationException($"No thread with id {threadId}");

      var (activeIlFrame, met) = corDebuggerThread.Thread.CorDebugThread.GetActiveFrameInformation(myCorDebuggerSession);
      // Without the method's symbols the calls of its statement can't be listed.
      if (met == null) return null;

      HResultsEx.AssertSucceeded(activeIlFrame.GetIP(out var ip, out var mappingResult),
        "activeIlFrame.GetIP(&ip, &mappingResult)");

      // Only exact or approximate mappings give a usable IL offset; other results, such as prolog,
      // epilog or unmapped code, give null.
      switch (mappingResult)
      {
        case CorDebugMappingResult.MappingExact:
        case CorDebugMappingResult.MappingApproximate:
        {
          var func = activeIlFrame.GetFunction();
          var elements = GetSmartStepIntoElements(func, met, ip,
            out var metadata, out var end);
          if (elements == null) return null;

          var curMethodSpec = metadata.GetMethodFromToken((MetadataToken)met.Token);

          bool GetNextElement(SmartStepIntoElement el) => el.Offset >= ip;

          // The index is that of the first element whose offset is at or after ip, or Count if
          // there is none. For offsets 4, 10 and 18, ip 10 gives 1 and ip 20 gives 3.
          var curElIdx = elements.FirstOrDefault(GetNextElement) is { } el
            ? elements.IndexOf(el)
            : elements.Count;
          
          // An approximate mapping moves the index one element further, but only while it is below
          // the last index. With three elements, 1 becomes 2, while 2 or 3 stays.
          if (mappingResult == CorDebugMappingResult.MappingApproximate && curElIdx < elements.Count - 1)
            curElIdx++;
          
          return new SmartStepIntoInfo(curElIdx, -1, elements, met.Token,
            curMethodSpec?.Method?.Name, end);
        }
        default:
          return null;
      }
    }
    
    [CanBeNull]
    private List<SmartStepIntoElement> GetSmartStepIntoElements(ICorDebugFunction function,
      IManagedSymbolMethod met, uint ilOffset, out IMetadataAssemblyInternals metadata, out uint endIp,
      IReadOnlyList<ExpressionCallSite> expressionCallSites = null)
    {
      // These defaults are what the out parameters hold on every early null return.
      metadata = null;
      endIp = uint.MaxValue;

      var curSequencePoint = met.GetCurrentSequencePoint(ilOffset);
      // With no sequence point at the offset there is no statement to scan.
      if (curSequencePoint == null) return null;

      var invokedMethodsProvider = InvokedMethodsProviders
        .FirstOrDefault(provider => provider.IsApplicable(curSequencePoint.Document));
      if (invokedMethodsProvider == null) return null;

      var nextSequencePoint = met.GetNextSequencePoint(curSequencePoint);
      // The IL range ends at the next sequence point, so a statement without one yields null.
      if (nextSequencePoint == null) return null;

      var module = function.GetModule();
      // Metadata comes from the session's module info and is null when the module has none loaded.
      metadata = myCorDebuggerSession.AppDomainsManager.GetOrCreateModuleInfo(module).Metadata?.MetadataAssembly
        ?.Internals;
      if (metadata == null) return null;

      var mm = metadata.GetMethodFromToken((MetadataToken)met.Token)?.Method;
      var start = (uint)curSequencePoint.Offset;

      // If the next sequence point doesn't lie after the start, the end is left unbounded. Start
      // 12 with next 30 gives 30, while next 8 gives uint.MaxValue.
      endIp = nextSequencePoint.Offset > start ? (uint)nextSequencePoint.Offset : uint.MaxValue;

      var decodeContext = GetDecodeContext(metadata, (MetadataToken)met.Token, Logger);

      var methods = invokedMethodsProvider.GetSmartStepIntoElements(function, start, endIp, mm,
        metadata, decodeContext, out var shouldBreakSmartStepInto);
      // No partial list is ever returned once a provider asks to stop.
      if (shouldBreakSmartStepInto)
        return null;

      CustomizeSmartStepIntoElements(methods, curSequencePoint, expressionCallSites);

      return methods;
    }

    /// <summary>
    /// Method finds all function calls within the current sequence point (to collect SmartSteps)
    /// </summary>
    [CanBeNull]
    public List<SmartStepIntoElement> GetSmartStepIntoElements(ICorDebugFunction function,
      IManagedSymbolMethod met, uint ilOffset, IReadOnlyList<ExpressionCallSite> expressionCallSites = null) 
      => GetSmartStepIntoElements(function, met, ilOffset, out _, out _, expressionCallSites);

    /// <summary>
    /// Context is needed for decoding of generic types and methods (Enum{T}/.../Method{T}...)(TTT x)
    /// </summary>
    public static TypeDecodeContext GetDecodeContext([NotNull] IMetadataAssemblyInternals metadata,
      MetadataToken contextMethod, [NotNull] ILogger logger)
    {
      // Every failure is logged and yields null instead of throwing, so callers must accept a null
      // context.
      try
      {
        var contextMethodMm = metadata.GetMethodFromToken(contextMethod)?.Method;
        if (contextMethodMm == null)
        {
          logger.Error($"Could not found metadata method for token: {contextMethod}");
          return null;
        }
        return TypeDecodeContext.CreateContextFromMethod(contextMethodMm);
      }
      catch (Exception ex)
      {
        logger.Error(ex, $"Failed to get type decode context for token: {contextMethod}");
      }
      return null;
    }

    /// <summary>
    /// Method creates SmartStepIntoElement from IMetadataMethod
    /// </summary>
    /// <param name="method">Metadata method which need to be converted</param>
    /// <param name="instruction">Instruction after which smart step into will be executed</param>
    /// <param name="logger">Logger for giving debug info</param>
    /// <param name="debuggerHiddenProviders">Enumerable of providers which will be used to check, should current method be considered as hidden</param>
    /// <param name="element">New instance of SmartStepIntoElement if method correctly handled without exceptions, otherwise <see langword="null"/></param>
    /// <returns><see langword="false"/> if list building should be interrupted. Check <see cref="SmartStepIntoProvider.ShouldBreakSmartStepIntoListBuilding"/> for more info</returns>
    public static bool TryCreateElement(MethodSpecification method,
      Instruction instruction, ILogger logger, IEnumerable<IAdditionalDebuggerHiddenProvider> debuggerHiddenProviders,
      out SmartStepIntoElement element)
    {
      element = null;

      // An unresolved method adds no element but lets the scan continue.
      if (method == null)
        return true;

      // Returning false stops list building entirely, and the caller discards the list.
      if (SmartStepIntoProvider.ShouldBreakSmartStepIntoListBuilding(method, logger))
        return false;

      // The element records the call instruction's IL offset, which GetSmartStepIntoInfo compares
      // against the IP.
      element = SmartStepIntoElement.FromMethodSpecification(method, instruction.Offset, debuggerHiddenProviders);

      return true;
    }
  }
}
