using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.TypeLoadHelp
{
  /// <summary>
  /// Builds a type-load request that the runtime raises only for the types of the given source
  /// files (short names) or of the given full names.
  /// </summary>
  public class TypeLoadFilterBuilder
  {
    private readonly List<string> mySourceFiles = new List<string>();
    private readonly List<string> myTypeNames = new List<string>();

    public TypeLoadFilterBuilder WithSourceFiles(params string[] sourceFiles)
    {
      mySourceFiles.AddRange(sourceFiles);
      return this;
    }

    public TypeLoadFilterBuilder WithTypeNames(params string[] typeNames)
    {
      myTypeNames.AddRange(typeNames);
      return this;
    }

    /// <summary>
    /// The enabled request, or null when nothing was added to filter by.
    /// </summary>
    [CanBeNull]
    public TypeLoadEventRequest Build([NotNull] VirtualMachine vm)
    {
      if (mySourceFiles.Count == 0 && myTypeNames.Count == 0)
        return null;
      var request = vm.CreateTypeLoadRequest();
      if (mySourceFiles.Count > 0)
        request.SourceFileFilter = mySourceFiles.ToArray();
      if (myTypeNames.Count > 0)
        request.TypeNameFilter = myTypeNames.ToArray();
      request.Enable();
      return request;
    }
  }
}
