// Stand-in for JetBrains.Util's ExceptionOrigin: the kind of work an exception came from.
namespace JetBrains.Util
{
  public enum ExceptionOrigin
  {
    CodeInspection
  }
}
