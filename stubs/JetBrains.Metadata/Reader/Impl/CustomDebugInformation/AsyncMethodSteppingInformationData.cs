// Stand-in for JetBrains.Metadata's AsyncMethodSteppingInformationData: where an async method
// awaits and resumes.
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public class AsyncMethodSteppingInformationData
  {
    public AsyncMethodSteppingInformationData(int? catchHandlerOffset, [NotNull] IReadOnlyList<(int YieldOffset, int ResumeOffset, MetadataToken ResumeMethod)> steps)
    {
      CatchHandlerOffset = catchHandlerOffset;
      Steps = steps;
    }

    /// <summary>
    /// The IL offset of the handler that catches what the method throws; null when there is none.
    /// </summary>
    public int? CatchHandlerOffset { get; }

    /// <summary>
    /// One entry an await: the offset where the method yields, and where and in which method it
    /// resumes.
    /// </summary>
    [NotNull]
    public IReadOnlyList<(int YieldOffset, int ResumeOffset, MetadataToken ResumeMethod)> Steps { get; }
  }
}
