/*
 * Holds the predefined known types of one app domain, each built on first access and reused for
 * the life of this object. The debugging helper type is made available in several steps. The
 * helper assembly's bytes are read from disk and loaded into the debuggee through the Assembly
 * known type. The loaded assembly's GetType method is then called with the helper type's name, and
 * only after that is the helper's known type constructed and cached.
 */
using MetadataLite.API;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using MetadataLite.Services;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using DebuggingHelp;
using MetadataLite.API.Selectors;
using TypeSystem.KnownTypes.Predefined;
using TypeSystem.Marshallable;

namespace TypeSystem.KnownTypes
{
  class DomainKnownTypes<TValue>: IDomainKnownTypes<TValue> where TValue: class
  {
    public DomainKnownTypes(ulong appDomainId, IKnownTypes<TValue> knownTypes)
    {
      AppDomainId = appDomainId;
      KnownTypes = knownTypes;
    }

    public IKnownTypes<TValue> KnownTypes { get; }
    public ulong AppDomainId { get; }

    /// <summary>
    /// Stays null until DebuggingHelper completes once, so a call that throws partway leaves it
    /// null and the next call starts over.
    /// </summary>
    TargetDebuggingHelperType<TValue> myHelper;

    SystemAssemblyType<TValue> myAssembly;
    /// <summary>
    /// Each wrapper's constructor resolves its type strictly, so if the domain lacks the type the
    /// read throws and the field stays null.
    /// </summary>
    public SystemAssemblyType<TValue> Assembly => myAssembly ?? (myAssembly = new SystemAssemblyType<TValue>(this));

    SystemTypeType<TValue> myType;
    public SystemTypeType<TValue> Type => myType ?? (myType = new SystemTypeType<TValue>(this));

    SystemArrayType<TValue> myArray;
    public SystemArrayType<TValue> Array => myArray ?? (myArray = new SystemArrayType<TValue>(this));

    SystemObjectType<TValue> myObject;
    public SystemObjectType<TValue> Object => myObject ?? (myObject = new SystemObjectType<TValue>(this));

    SystemStringType<TValue> myString;
    public SystemStringType<TValue> String => myString ?? (myString = new SystemStringType<TValue>(this));

    SystemEnumType<TValue> myEnum;
    public SystemEnumType<TValue> Enum => myEnum ?? (myEnum = new SystemEnumType<TValue>(this));

    SystemDecimalType<TValue> myDecimal;
    public SystemDecimalType<TValue> Decimal => myDecimal ?? (myDecimal = new SystemDecimalType<TValue>(this));

    public TargetDebuggingHelperType<TValue> DebuggingHelper(IStackFrame frame, IValueFetchOptions options)
    {
      // Only the first successful call loads the helper assembly; later calls return the cached
      // type directly.
      if (myHelper == null)
      {
        var assemblyReference = new SimpleValueReference<TValue>(LoadHelperAssembly(frame, options), frame, KnownTypes.RoleFactory);
        var helperAssembly = assemblyReference.AsObjectSafe(options);
        // A null here means the load call did not yield an object value in the target.
        if (helperAssembly == null)
        {
          throw new System.InvalidOperationException("Helper assembly was not loaded properly");
        }

        var method = helperAssembly.ReifiedType.MetadataType
          .LookupInstanceMethod(MethodSelectors.AssemblyGetType__Name, true);

        var typeName = KnownTypes.ValueFactory.CreateString(frame, options, DebuggingHelpTypeNames.TargetDebuggingHelperType);

        // The result of GetType is not kept; the helper type's constructor resolves the type by
        // name through the type universe.
        helperAssembly.CallInstanceMethod(method, typeName);
        myHelper = new TargetDebuggingHelperType<TValue>(this);
      }

      return myHelper;
    }

    public TValue LoadHelperAssembly(IStackFrame frame, IValueFetchOptions options)
    {
      // Reads the helper assembly's bytes from the file location that TargetDebuggingHelper
      // reports.
      var all = JetBrains.Util.FileSystemPathOpenEx.ReadAllBytes(FileSystemPath.TryParse(TargetDebuggingHelper.Location));
      return Assembly.AssemblyLoad(all).Call(frame, options);
    }
  }
}
