/*
 * Keeps no object IDs. MakeObjectId returns the label without recording it, so GetObjectId still
 * returns null for that value afterwards. RemoveObjectId for a value, RefreshHandles and listener
 * registration do nothing. The label overload of RemoveObjectId, IsValueSupported and AllMarkers
 * throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyObjectIdManager : IObjectIdManager
  {
    public ICollection<string> AllMarkers => throw new NotImplementedException();
    public bool IsValueSupported(IValue value)
    {
      throw new NotImplementedException();
    }
    public string MakeObjectId(IValue value, string label)
    {
      return label;
    }

    public void RemoveObjectId(IValue value)
    {
    }

    public void RemoveObjectId(string label)
    {
      throw new NotImplementedException();
    }

    public string GetObjectId(IValue value)
    {
      return null;
    }

    public void RefreshHandles()
    {
    }

    public void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime)
    {
    }
  }
}
