/*
 * Supplies the list of calls a debugger can "smart step into" and refines how each entry is shown.
 * It uses source expression ranges from an optional range provider. GetExpressionCallSites looks
 * up the call-site expressions for a sequence point. The static CustomizeSmartStepIntoElements
 * pairs those call sites in order with the elements and copies over their offsets and display
 * text. The ShouldBreak checks let callers stop building the list at an awaiter call on a task
 * type or in an F# document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using ManagedSymbols = Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Utils
{
  public abstract class SmartStepIntoProvider : ISmartStepIntoProvider
  {
    private List<IAdditionalDebuggerHiddenProvider> myDebuggerHiddenProviders;

    protected SmartStepIntoProvider([NotNull] ILogger logger, IExpressionRangeProvider rangeProvider)
    {
      Logger = logger;
      RangeProvider = rangeProvider;
    }

    [NotNull]
    protected ILogger Logger { get; }
    
    protected IExpressionRangeProvider RangeProvider { get; }

    [Injected]
    protected internal IEnumerable<IAdditionalDebuggerHiddenProvider> DebuggerHiddenProviders 
    { 
      get => myDebuggerHiddenProviders;
      // The injected sequence is copied into a list once, so later reads do not enumerate the
      // source again.
      protected set => myDebuggerHiddenProviders = value.ToList();
    }

    public abstract SmartStepIntoInfo GetSmartStepIntoInfo(long threadId);

    public void CustomizeSmartStepIntoElements([NotNull] List<SmartStepIntoElement> smartStepIntoElements,
      [NotNull]ManagedSymbols.IManagedSequencePoint sequencePoint,
      [CanBeNull] IReadOnlyList<ExpressionCallSite> expressionCallSites = null)
    {
      // Caller-supplied call sites take priority; only when null are they looked up for the
      // sequence point, which may itself give null and so change nothing.
      CustomizeSmartStepIntoElements(smartStepIntoElements, expressionCallSites ?? GetExpressionCallSites(sequencePoint));
    }
    
    public static void CustomizeSmartStepIntoElements([NotNull] List<SmartStepIntoElement> elements,
      [CanBeNull] IReadOnlyList<ExpressionCallSite> expressionCallSites)
    {
      // Pairs in order and greedily: each call site takes the first matching element at or after
      // the previous match, and a call site with no match is skipped without moving the search.
      // With elements [A, B, A] and call sites [A, A, C], the first A takes index 0, the second
      // takes index 2, and C matches nothing. Elements that are never matched keep their original
      // presentation.
      if (expressionCallSites == null)  return;
      
      var searchOffset = 0;
      foreach (var expressionCallSite in expressionCallSites)
      {
        var i = searchOffset;
        while (i < elements.Count && !Matches(elements[i], expressionCallSite))
          i++;
        if (i < elements.Count)
        {
          var smartStepIntoElement = elements[i];
          smartStepIntoElement.DocumentStartOffset = expressionCallSite.ShortPresentationStartOffset;
          smartStepIntoElement.DocumentEndOffset = expressionCallSite.ShortPresentationEndOffset;
          smartStepIntoElement.Presentation = TrimExpressionText(expressionCallSite.ExpressionText);
          smartStepIntoElement.ExpressionText = expressionCallSite.ExpressionText;
          searchOffset = i + 1;
        }
      }
    }

    [CanBeNull]
    public IReadOnlyList<ExpressionCallSite> GetExpressionCallSites([NotNull] ManagedSymbols.IManagedSequencePoint currentSequencePoint)
    {
      var rangeProvider = RangeProvider;
      if (rangeProvider == null)
      {
        // With no range provider there is nothing to refine, and callers get the same null as on
        // failure.
        return null;
      }

      try
      {
        // Any exception from the lookup is logged as a warning and turns into null, so the
        // step-into list is still built without refinement.
        var resolved = currentSequencePoint.Document.URL;
        return rangeProvider.GetExpressionListForRange(resolved, currentSequencePoint.StartLine, currentSequencePoint.StartColumn,
          currentSequencePoint.EndLineOrStartLineIfInvalid(), currentSequencePoint.EndColumnOrMaxValue());
      }
      catch (Exception ex)
      {
        Logger.Warn(ex);
      }

      return null;
    }
    
    public static bool Matches(SmartStepIntoElement smartStepIntoElement, ExpressionCallSite expressionCallSite)
    {
      // The element's source name is preferred and its method name is the fallback; the comparison
      // is ordinal and case-sensitive.
      return (smartStepIntoElement.SourceName ?? smartStepIntoElement.MethodName) == expressionCallSite.MetadataName;
    }
    
    private static string TrimExpressionText(string expressionText)
    {
      // "\r\n" is removed before "\n" so a Windows line break leaves no stray "\r"; a lone "\r" is
      // left in place.
      var result = expressionText
        .Replace("\r\n", "")
        .Replace("\n", "")
        .Replace("\t", " ");

      // A single Replace halves runs of spaces without collapsing them, so the loop repeats until
      // none remain: "a(\n\t\tb)" becomes "a(  b)" and then "a( b)".
      while (result.IndexOf("  ", StringComparison.Ordinal) >= 0)
        result = result.Replace("  ", " ");
      
      return result;
    }
    
    public static bool ShouldBreakSmartStepIntoListBuilding(MethodSpecification method, ILogger logger)
    {
      var type = method.OwnerType.Type;
      var corlib = type.Assembly?.GetCorlib();
      // The name check only runs for types whose assembly is the corlib. If the type has no
      // assembly, both sides are null and the check still runs.
      if (ReferenceEquals(corlib, type.Assembly))
      {
        if (type.FullyQualifiedName == "System.Threading.Tasks.Task" ||
            type.FullyQualifiedName == "System.Threading.Tasks.Task`1" ||
            type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredTaskAwaitable" ||
            type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredTaskAwaitable`1" ||
            type.FullyQualifiedName == "System.Threading.Tasks.ValueTask" ||
            type.FullyQualifiedName == "System.Threading.Tasks.ValueTask`1" ||
            type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredValueTaskAwaitable" ||
            type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredValueTaskAwaitable`1")
        {
          // Only GetAwaiter on these task and awaitable types, generic or not, stops the list;
          // other members of them do not.
          if (method.Method.Name == "GetAwaiter")
          {
            logger.Warn($"Smart step into call chain contains 'GetAwaiter', so we should break list building");
            return true;
          }
        }
      }
      return false;
    }

    public static bool ShouldBreakSmartStepIntoListBuilding([NotNull] ManagedSymbols.IManagedSymbolDocument symbolDocument)
    {
      // A document with no language id never stops the list; only the F# language GUID does.
      return symbolDocument.LanguageId is Guid languageId && languageId == Languages.FSharp;
    }
  }
}
