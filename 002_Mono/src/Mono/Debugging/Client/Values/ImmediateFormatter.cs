/*
 * Renders an evaluated value as text for immediate-style output. Format builds the value
 * presentation with string ellipsizing off and notes which debugger runtime objects appeared
 * during that evaluation and were not reported before. For a void result it shows the single new
 * variable's value instead, or a count when several appeared. ImmediateFormat writes either a
 * one-line value or a header followed by indented "key: value" lines, with array groups flattened
 * and ended by an "..." line. The myAlreadyCreated set persists across calls, so each synthetic
 * name sets newSynthetic only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using MetadataLite.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Values
{
  [DebuggerSessionComponent(typeof(IImmediateFormatter))]
  public class ImmediateFormatter : IImmediateFormatter
  {
    public const string VoidResultPresentation = "...";

    public const string LastElementOfCollapsedSequence = "...";

    private const string Indent = "  ";

    /// <summary>
    /// Grows for the lifetime of the formatter and is never cleared here.
    /// </summary>
    private readonly HashSet<string> myAlreadyCreated = new HashSet<string>();

    private readonly ILogger myLogger;

    private readonly IDebuggerRuntimeObjectManager myManager;

    public ImmediateFormatter(IDebuggerRuntimeObjectManager runtimeObjectManager)
    {
      myManager = runtimeObjectManager;
      myLogger = Logger.GetLogger<ImmediateFormatter>();
    }

    public string Format(IValue value, IStackFrame stackFrame, IPresentationOptions options, CancellationToken cancellationToken, out bool error, out bool newSynthetic)
    {
      // Strings are shown in full rather than shortened.
      options = options.WithOverridden(delegate (IMutablePresentationOptions x)
      {
        x.EllipsizeStrings = false;
      });
      // Names are captured before evaluation because GetValuePresentation may create runtime
      // objects.
      string[] namesBefore = (from x in myManager.DebuggerRuntimeObjects
                        select x.VariableName).ToArray();
      IValuePresentation valuePresentation = ((IValueEntity)value).GetValuePresentation(options, cancellationToken);
      // For example, names before {"$a"}, names after {"$a","$b"} and an empty myAlreadyCreated
      // give newNames {"$b"} and newSynthetic true.
      string[] newNames = (from x in myManager.DebuggerRuntimeObjects
                           select x.VariableName)
                        .Except(namesBefore)
                         .Except(myAlreadyCreated)
                         .ToArray();
      newSynthetic = newNames.Any();
      myAlreadyCreated.UnionWith(newNames);
      // Children and re-evaluated values are formatted with StopOnBreakpoints off. The void case
      // with no new variables keeps the original options.
      IPresentationOptions noBreakpointsOptions = options.WithOverridden(delegate (IMutablePresentationOptions x)
      {
        x.StopOnBreakpoints = false;
      });
      // A non-void result is formatted directly, whatever variables were created.
      if ((valuePresentation.Flags & ValueFlags.IsVoid) == 0)
      {
        return ImmediateFormat(value, valuePresentation, noBreakpointsOptions, cancellationToken, out error);
      }
      switch (newNames.Length)
      {
        case 0:
          return ImmediateFormat(value, valuePresentation, options, cancellationToken, out error);
        case 1:
          {
            // Re-evaluates the last runtime object in the manager's list by its variable name, so
            // the output shows that variable's value instead of void.
            string variableName = myManager.DebuggerRuntimeObjects.Last().VariableName;
            value = stackFrame.EvaluateExpression(variableName);
            valuePresentation = ((IValueEntity)value).GetValuePresentation(options, cancellationToken);
            return ImmediateFormat(value, valuePresentation, noBreakpointsOptions, cancellationToken, out error);
          }
        default:
          // With two or more new variables no value is rendered. For example, three give "3
          // synthetic variables were created".
          error = false;
          return $"{newNames.Length} synthetic variables were created";
      }
    }

    private string ImmediateFormat(IValue value, IValuePresentation valuePresentation, IPresentationOptions presentationOptions, CancellationToken cancellationToken, out bool error)
    {
      // Errors and thrown exceptions return the display text as-is and set error to true.
      if (valuePresentation.ResultKind == ValueResultKind.ExceptionIsThrown || valuePresentation.ResultKind == ValueResultKind.Error)
      {
        error = true;
        return valuePresentation.DisplayValue;
      }
      error = false;
      IMetadataTypeLite type = valuePresentation.Type;
      if (type.IsVoid())
      {
        return VoidResultPresentation;
      }
      Assertion.NotNull(type);
      // A cleared NoChildren flag means the value is expandable. Enums are still printed on one
      // line.
      bool hasChildren = (valuePresentation.Flags & ValueFlags.NoChildren) == 0;
      bool isEnum = (valuePresentation.Flags & ValueFlags.IsEnum) != 0;
      if (!hasChildren || isEnum)
      {
        return AddBracketsIfNeeded(valuePresentation);
      }
      // Children are fetched with CancellationToken.None, so this step ignores the caller's token.
      IEnumerable<IValueEntity> children = ((IValueEntity)value).GetChildren(presentationOptions, CancellationToken.None);
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append(AddBracketsIfNeeded(valuePresentation));
      string[] skippedGroups = { "Non-public members", "Static members", "Results", "Raw View" };
      foreach (IValueEntity item in children)
      {
        // Once an array group is written the loop ends, so children after it are not printed.
        if (item is ArrayValueGroup arrayValueGroup)
        {
          WriteArrayLikeObject(presentationOptions, cancellationToken, arrayValueGroup, stringBuilder);
          break;
        }
        // Groups are skipped by their SimpleName against the fixed list above.
        if (skippedGroups.Contains(item.SimpleName))
        {
          continue;
        }
        // A child that throws is logged and skipped, so the remaining children still print.
        try
        {
          PrintKeyValue(stringBuilder, item, presentationOptions, cancellationToken);
        }
        catch (Exception ex)
        {
          myLogger.LogException(LoggingLevel.ERROR, ex, default(ExceptionOrigin), "Exception during processing " + item.SimpleName + " child. ");
        }
      }
      return stringBuilder.ToString();
    }

    private void WriteArrayLikeObject(IPresentationOptions presentationOptions, CancellationToken cancellationToken, SimpleEntityGroup simpleEntityGroup, StringBuilder stringBuilder)
    {
      IValueEntity[] elements = simpleEntityGroup.GetChildren(presentationOptions, CancellationToken.None).ToArray();
      // Descends while the first element is itself a group, so at each level only the first
      // group's children are printed. The "..." line is appended regardless of how many elements
      // exist.
      while (elements.FirstOrDefault() is SimpleEntityGroup nestedGroup)
      {
        elements = nestedGroup.GetChildren(presentationOptions, CancellationToken.None).ToArray();
      }
      foreach (IValueEntity child in elements)
      {
        PrintKeyValue(stringBuilder, child, presentationOptions, cancellationToken);
      }
      stringBuilder.Append("\n");
      stringBuilder.Append(Indent + LastElementOfCollapsedSequence);
    }

    private void PrintKeyValue(StringBuilder stringBuilder, IValueEntity child, IPresentationOptions presentationOptions, CancellationToken cancellationToken)
    {
      IValueKeyPresentation keyPresentation = child.GetKeyPresentation(presentationOptions, cancellationToken);
      IValuePresentation valuePresentation = child.GetValuePresentation(presentationOptions, cancellationToken);
      // A newline goes before each pair, which keeps the header alone on the first line.
      stringBuilder.AppendLine("");
      stringBuilder.Append(Indent + keyPresentation.KeyName + ": " + AddBracketsIfNeeded(valuePresentation));
    }

    /// <summary>
    /// Null, enum and thrown-exception values print raw, and strings are quoted, so "abc" becomes
    /// "\"abc\"". Simple primitives, decimals and enum types print raw, and anything else is
    /// braced, so an object shown as "Count = 3" becomes "{Count = 3}".
    /// </summary>
    private string AddBracketsIfNeeded(IValuePresentation valuePresentation)
    {
      if ((valuePresentation.Flags & (ValueFlags.IsNull | ValueFlags.IsEnum)) != 0 || valuePresentation.ResultKind == ValueResultKind.ExceptionIsThrown)
      {
        return valuePresentation.DisplayValue;
      }
      if ((valuePresentation.Flags & ValueFlags.IsString) != 0)
      {
        return "\"" + valuePresentation.DisplayValue + "\"";
      }
      IMetadataTypeLite metadataTypeLite = Assertion.NotNull(valuePresentation.Type);
      if (metadataTypeLite.GetMetadataElementType().IsSimplePrimitive() || metadataTypeLite.IsDecimal() || metadataTypeLite.IsEnum)
      {
        return valuePresentation.DisplayValue;
      }
      return "{" + valuePresentation.DisplayValue + "}";
    }
  }
}
