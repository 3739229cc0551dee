/*
 * Receives callbacks when an object id label is added or removed.
 */
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client
{
  public interface IObjectIdListener
  {
    void OnObjectIdAdded(IValue value, string label);
    void OnObjectIdRemoved(string label);
  }
}
