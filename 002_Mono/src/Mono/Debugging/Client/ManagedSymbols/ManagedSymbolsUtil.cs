/*
 * Extension methods that place positions within debug symbols. They classify a source line and
 * column against a sequence point's span, and pick the sequence point for an IL offset or a source
 * position. They also choose the method and point for a requested location. The offset helpers
 * treat method.SequencePoints as ordered by offset, and the source helpers compare spans through
 * GetRelativePositionOfPoint and IsBefore. ResolveBestMethodAndSequencePoints chains
 * GetMethodsFromLine, FindClosestLine and these span tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public static class ManagedSymbolsUtil
  {
    /// <summary>
    /// Where a point lies relative to a span; Unknown means the span belongs to another document.
    /// </summary>
    public enum RelativePosition
    {
      Unknown,
      Before,
      Inside,
      After
    }

    public static RelativePosition GetRelativePositionOfPoint(this IManagedSequencePoint sp, FileSystemPath fileUrl, int line, int column)
    {
      if (sp.Document.URL != fileUrl)
        return RelativePosition.Unknown;

      // Start is inclusive and end exclusive: for a span 5:3–5:10, 5:2 is Before, 5:3 is Inside
      // and 5:10 is After.
      if (line < sp.StartLine || line == sp.StartLine && column < sp.StartColumn)
        return RelativePosition.Before;

      if (line <= sp.EndLineOrStartLineIfInvalid() && (line != sp.EndLineOrStartLineIfInvalid() || column < sp.EndColumnOrMaxValue()))
        return RelativePosition.Inside;
      
      return RelativePosition.After;
    }

    public static bool IsInside([NotNull] this IManagedSequencePoint sp, FileSystemPath fileUrl, int line, int column)
    {
      return sp.GetRelativePositionOfPoint(fileUrl, line, column) == RelativePosition.Inside;
    }

    /// <summary>
    /// Checks the method's overall line range of visible points only. A line in a gap between its sequence points
    /// still counts as inside.
    /// </summary>
    public static bool IsInside([NotNull] this IManagedSymbolMethod method, int line)
    {
      // With no visible points both Any calls are false, so the method contains no line.
      var symbolMethods = method.SequencePoints.Where(x => !x.IsHidden).ToList();
      return symbolMethods.Any(y => y.StartLine <= line) && symbolMethods.Any(y => y.EndLineOrStartLineIfInvalid() >= line);
    }

    public static bool IsBefore(this IManagedSequencePoint thisSp, IManagedSequencePoint otherSp)
    {
      // True when thisSp starts before otherSp starts; a point in another document yields Unknown
      // and so false.
      return otherSp.GetRelativePositionOfPoint(thisSp.Document.URL, thisSp.StartLine, thisSp.StartColumn) == RelativePosition.Before;
    }

    public static bool LocationEquals(this IManagedSequencePoint sp, IManagedSequencePoint other)
    {
      // Compares the span only, using raw EndLine and EndColumn and ignoring document and offset.
      return sp.StartLine == other.StartLine && sp.EndLine == other.EndLine && sp.StartColumn == other.StartColumn && sp.EndColumn == other.EndColumn;
    }

    public static int FindClosestLine(this IEnumerable<IManagedSymbolMethod> methods, int line)
    {
      var closestLine = 0;
      var minDif = int.MaxValue;
      IManagedSymbolMethod closestMethod = null;

      foreach (var method in methods)
      {
        foreach (var sp in method.SequencePoints)
        {
          var currentDif = Math.Abs(sp.StartLine - line);
          if (currentDif < minDif)
          {
            minDif = currentDif;
            closestLine = sp.StartLine;
            closestMethod = method;
          }
        }
      }

      // Zero means no usable line: either there were no points, or the nearest start falls outside
      // the visible range of its method.
      if (closestMethod == null || !closestMethod.IsInside(closestLine))
      {
        return 0;
      }

      return closestLine;
    }

    [NotNull]
    [ItemNotNull]
    public static IEnumerable<IManagedSymbolMethod> GetMethodsFromLine([NotNull] this IManagedSymbolDocument document, int line)
    {
      return document.Methods.Where(x => x.IsInside(line));
    }

    [CanBeNull]
    public static IManagedSequencePoint GetSequencePoint([NotNull] this IManagedSymbolMethod method, uint offset, bool canNearestNonHidden)
    {
      var seq = method.GetCurrentSequencePoint(offset);
      // A missing point, a visible point, or any point when canNearestNonHidden is false is
      // returned as found; only a hidden point is swapped for a visible neighbour.
      if (seq == null || !seq.IsHidden || !canNearestNonHidden)
        return seq;
      
      return GetNearestSequencePoint(method, seq);
    }

    [CanBeNull]
    public static IManagedSequencePoint GetNearestSequencePoint(this IManagedSymbolMethod method, IManagedSequencePoint sequencePoint)
    {
      // Hidden points get the key long.MaxValue, so any visible point beats them; among visible
      // points the smallest offset distance wins.
      return method.SequencePoints.TakeMin(point => point.IsHidden ? long.MaxValue : Math.Abs(point.Offset - sequencePoint.Offset));
    }

    [CanBeNull]
    public static IManagedSequencePoint GetCurrentSequencePoint([NotNull] this IManagedSymbolMethod method, uint offset)
    {
      var sequencePoints = method.SequencePoints;
      // No point maps to an offset below the first point's offset.
      if (sequencePoints.Length == 0 || sequencePoints.First().Offset > offset)
      {
        return null;
      }

      for (var i = 1; i < sequencePoints.Length; i++)
      {
        // The first point at or past the offset decides: an exact match returns that point,
        // otherwise the one before it. With offsets 0, 5 and 9, offset 7 gives 5, offset 9 gives
        // 9, and offset 12 falls through to the last point.
        if (sequencePoints[i].Offset >= offset)
        {
          if (sequencePoints[i].Offset == offset || sequencePoints[i].Offset <= offset)
          {
            return sequencePoints[i];
          }
          return sequencePoints[i - 1];
        }
      }

      return sequencePoints.Last();
    }

    [CanBeNull]
    public static IManagedSequencePoint GetNextSequencePoint([NotNull] this IManagedSymbolMethod method, [NotNull] IManagedSequencePoint currentSequencePoint)
    {
      var sequencePoints = method.SequencePoints;
      var index = sequencePoints.IndexOf(currentSequencePoint);
      // An absent point or the last point is returned unchanged instead of null.
      if (index < 0)
        return currentSequencePoint;

      if (index == sequencePoints.Length - 1)
        return currentSequencePoint;

      return sequencePoints[index + 1];
    }

    [CanBeNull]
    public static Tuple<IManagedSequencePoint, IManagedSequencePoint> GetCurrentAndNextSequencePointsByExpressionRange(this IManagedSymbolMethod method, ExpressionRange expressionRange)
    {
      var sequencePoints = method.SequencePoints;
      if (sequencePoints.IsEmpty())
        return null;

      var s = 0;

      IManagedSequencePoint start = null;
      for (; s < sequencePoints.Length; s++)
      {
        var sp = sequencePoints[s];
        // Passing the point's own URL means only lines and columns are compared; the first point
        // that contains the range start wins.
        if (!sp.IsInside(sp.Document.URL, expressionRange.StartLine, expressionRange.StartColumn))
          continue;

        start = sp;
        // Advancing here makes the second loop begin after the chosen start point.
        s++;

        break;
      }

      if (start == null)
        return null;
      
      var end = start;
      for (; s < sequencePoints.Length; s++)
      {
        var sp = sequencePoints[s];
        // Takes the first later point that starts after the range end; if none does, end stays
        // equal to start.
        if (sp.GetRelativePositionOfPoint(sp.Document.URL, expressionRange.EndLine, expressionRange.EndColumn) != RelativePosition.Before)
          continue;

        end = sp;
        break;
      }

      return Tuple.Create(start, end);
    }

    [CanBeNull]
    public static IManagedSequencePoint GetSequencePoint([NotNull] this IManagedSymbolMethod method, FileSystemPath fileName, int line, int column)
    {
      IManagedSequencePoint best = null;

      IManagedSequencePoint backupOnSameLine = null;
      IManagedSequencePoint backupBefore = null;

      foreach (var sp in method.SequencePoints)
      {
        var position = sp.GetRelativePositionOfPoint(fileName, line, column);
        switch (position)
        {
          case RelativePosition.Unknown:
            continue;
          case RelativePosition.Before:
          {
            // Among points that start after the position, the earliest-starting one is the last
            // fallback.
            if (best == null && (backupBefore == null || sp.IsBefore(backupBefore)))
            {
              backupBefore = sp;
            }

            break;
          }

          case RelativePosition.Inside:
          {
            // Of the points that contain the position, the one starting earliest is kept.
            if (best == null || sp.IsBefore(best))
            {
              best = sp;
            }

            break;
          }

          case RelativePosition.After:
          {
            // A point that starts on the requested line and ends before the column is the second
            // choice; the earliest such start is kept.
            if (best == null && sp.StartLine == line)
            {
              if (backupOnSameLine == null || sp.IsBefore(backupOnSameLine))
              {
                backupOnSameLine = sp;
              }
            }

            break;
          }
        }
      }

      return best ?? backupOnSameLine ?? backupBefore;
    }

    [CanBeNull]
    public static Tuple<IManagedSymbolMethod, IManagedSequencePoint[]> ResolveBestMethodAndSequencePoints([NotNull] this IManagedSymbolDocument document, int line, int column)
    {
      IManagedSymbolMethod bestMethod = null;
      IManagedSymbolMethod prevLineMethod = null;
      IManagedSymbolMethod nextLineMethod = null;

      IManagedSequencePoint bestPoint = null;
      IManagedSequencePoint prevLinePoint = null;
      IManagedSequencePoint nextLinePoint = null;

      // Only methods whose visible range covers the line are searched, and the line moves to the
      // nearest point start among them, or to 0 when FindClosestLine finds none.
      var methodsFromLine = document.GetMethodsFromLine(line).ToArray();
      line = methodsFromLine.FindClosestLine(line);

      foreach (var method in methodsFromLine)
      {
        foreach (var sp in method.SequencePoints)
        {
          if (sp.Document.URL != document.URL || sp.IsHidden)
            continue;

          if (sp.IsInside(document.URL, line, column))
          {
            // A later containing point replaces the current best when it starts inside it, which
            // narrows to the innermost nested point; at equal starts, the equal or lower offset
            // wins.
            if (bestPoint == null || bestPoint.IsInside(document.URL, sp.StartLine, sp.StartColumn) && (bestPoint.StartLine != sp.StartLine || bestPoint.StartColumn != sp.StartColumn || bestPoint.Offset >= sp.Offset))
            {
              bestPoint = sp;
              bestMethod = method;
            }
          }
          else if (sp.StartLine == line && sp.StartColumn <= column)
          {
            // Points that start on the line at or before the column without containing it keep the
            // one with the largest end column.
            if (prevLinePoint == null || prevLinePoint.EndColumnOrMaxValue() < sp.EndColumnOrMaxValue())
            {
              prevLinePoint = sp;
              prevLineMethod = method;
            }
          }
          else if (sp.StartLine >= line)
          {
            // Other points that start on or after the line keep the earliest start, compared by
            // line and then column.
            if (nextLinePoint == null || nextLinePoint.StartLine > sp.StartLine || nextLinePoint.StartLine == sp.StartLine && nextLinePoint.StartColumn > sp.StartColumn)
            {
              nextLinePoint = sp;
              nextLineMethod = method;
            }
          }
        }
      }

      // The next-line point is used when there is no same-line candidate or it starts on a later
      // line; otherwise the same-line point is used.
      var (nearestPoint, nearestSymbolMethod) = nextLinePoint != null && (prevLinePoint == null || nextLinePoint.StartLine > line)
        ? (nextLinePoint, nextLineMethod)
        : (prevLinePoint, prevLineMethod);

      if (nearestPoint != null)
      {
        if (bestPoint == null)
        {
          bestPoint = nearestPoint;
          bestMethod = nearestSymbolMethod;
        }
        else if (line != bestPoint.StartLine)
        {
          // A containing point that does not start on the resolved line gives way to the nearest
          // point.
          bestPoint = nearestPoint;
          bestMethod = nearestSymbolMethod;
        }
      }

      return bestPoint == null || bestMethod == null
        ? null
        : Tuple.Create(bestMethod, bestPoint.WrapInArray());
    }

    public static bool IsInternal([NotNull] this IManagedSymbolDocument document)
    {
      return document.Origin == default(DebugDataOrigin);
    }
  }
}
