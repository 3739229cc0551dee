// Stand-in for JetBrains.Metadata's AsyncMethodSteppingInformationData: where an async method
// awaits and resumes.
namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public class AsyncMethodSteppingInformationData
  {
  }
}
