/*
 * Declares how the debugger asks a host for source expressions in a file's line and column range.
 * The host can return one expression by call index and name, all call sites in a range, or the
 * range starting at a position. Each lookup may return null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Client
{
  public interface IExpressionRangeProvider
  {
    [CanBeNull]
    string GetExpressionForRange(FileSystemPath filePath, int startLine, int startCol, int endLine, int endCol, int callIndex, string callableName);

    [CanBeNull]
    List<ExpressionCallSite> GetExpressionListForRange(FileSystemPath filePath, int startLine, int startCol, int endLine, int endCol);

    [CanBeNull]
    ExpressionRange GetExpressionRangeForStartOffset(FileSystemPath filePath, int startLine, int startCol);
  }
}
