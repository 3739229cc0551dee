/*
 * Reads step facts from a thread's top frame: IL offset, method token, method symbols and the
 * sequence-point range around the offset. The range comes from module symbols when they can be
 * read, and otherwise from the method mirror's location list.
 */
using System.Linq;
using Mono.Debugging.Client.ManagedSymbols;
using JetBrains.Annotations;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Steppers
{
  public class SoftStepperUtils
  {
    public static (uint IlOffset, uint MethodToken, IManagedSymbolMethod, SequencePointRange? SequencePointRange)
      GetStepProperties([NotNull] ThreadMirror threadMirror, SoftDebuggerSession session)
    {
      // Only the top frame is used; a thread with no frames throws.
      var topFrame = threadMirror.GetFrames().FirstOrDefault();
      if (topFrame == null) throw new System.InvalidOperationException("The thread contains no frames");
      var ilOffset = (uint) topFrame.ILOffset;
      var methodMirror = topFrame.Method;
      var methodToken = (uint) methodMirror.MetadataToken;
      var methodSymbols = GetManagedSymbolMethod(methodMirror, session);
      // The order of trying to get the range:
      // 1. Symbol reader probably has the most accurate information
      // 2. Method Mirror
      if (methodSymbols is null)
      {
        var sequencePoints = GetSequencePointRange(methodMirror, ilOffset);
        return (ilOffset, methodToken, null, sequencePoints);
      }
      var rangeInfo = StepContextUtils.GetSequencePointRange(methodSymbols, ilOffset);
      return (ilOffset, methodToken, methodSymbols, rangeInfo);
    }

    [CanBeNull]
    public static SequencePointRange? GetSequencePointRange([NotNull] MethodMirror methodMirror, uint currentIlOffset)
    {
      // Finds the first location past the offset and pairs it with the one before. With locations
      // at 0, 5 and 12 and offset 7, it returns [5, 12). With offset 20 it returns [12,
      // uint.MaxValue). An offset below the first location, or an empty list, gives null.
      var locations = methodMirror.Locations;
      for (var i = 0; i < locations.Count; i ++)
      {
        var location = locations[i];
        if (location.ILOffset > currentIlOffset)
        {
          if (i == 0)
            return null;
          return new SequencePointRange((uint) locations[i - 1].ILOffset, (uint) location.ILOffset);
        }
      }

      if (locations.LastOrDefault() is { } lastLocation)
        return new SequencePointRange((uint) lastLocation.ILOffset, uint.MaxValue);
      return null;
    }

    /// <summary>
    /// Tries to get <see cref="IManagedSymbolMethod"/> using <paramref name="methodMirror"/>.
    /// </summary>
    /// <remarks>Returns null if unable or <paramref name="methodMirror"/> is null</remarks>
    [CanBeNull]
    public static IManagedSymbolMethod GetManagedSymbolMethod([CanBeNull] MethodMirror methodMirror, SoftDebuggerSession session)
    {
      // The returned method can also be null when no symbol source type applies to the module.
      if (methodMirror is null)
        return null;
      var module = session.AppDomainsManager.GetOrCreateModuleInfo(methodMirror.DeclaringType.Module);
      // A null source type means no symbols can be read, and GetStepProperties then falls back to
      // the mirror's locations.
      var symbolsSourceType = MonoStepHelper.GetSymbolsToRead(session, module);
      if (symbolsSourceType is {} sourceType)
        return ((IReadonlyModuleSymbols) module.Symbols).GetMethod((uint) methodMirror.MetadataToken, sourceType, false);
      return null;
    }
  }
}
