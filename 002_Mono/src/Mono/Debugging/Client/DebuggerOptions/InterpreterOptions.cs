/*
 * Stores 56 independent, settable boolean hook flags, all filled through one positional
 * constructor. Default and DontHook build a new instance on every read, so callers such as
 * InterpreterOptionsCookie can change the result without affecting later reads. Default sets every
 * flag to true except the DFA helper flag. DontHook sets every flag to false. Because both presets
 * pass all 56 values by position, the constructor's parameter order decides which value lands on
 * which flag.
 */
namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// Nothing here checks flag combinations. Every property has a public setter, so an instance
  /// holds exactly what was last written to it. InterpreterOptionsCookie copies every property that
  /// has a setter, so each flag added here is applied and reset along with the rest.
  /// </summary>
  public class InterpreterOptions : IInterpreterOptions
  {
    /// <summary>
    /// Each call builds a fresh instance, so callers may mutate the result without touching any
    /// shared state. Arguments are positional and match the constructor's parameter order one to
    /// one. Only the 53rd, hookDfaHelperMethods, is DEFAULT_DFA_VALUE.
    /// </summary>
    public static IInterpreterOptions Default => new InterpreterOptions(true, true, true, true, true, true, true, true, true,
      true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true,
      true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true,
      true, true, true, true, true, DEFAULT_DFA_VALUE, true, true, true);

    /// <summary>
    /// Built anew on every read, like Default. All 56 arguments are false, including the 53rd.
    /// Since DEFAULT_DFA_VALUE is also false, Hook_DFAHelperMethods is the only flag on which
    /// Default and DontHook agree.
    /// </summary>
    public static IInterpreterOptions DontHook => new InterpreterOptions(false, false, false, false, false, false, false, false, false, false, false, false, false, false,
      false, false, false, false, false, false, false, false, false, false, false, false, false, false,
      false, false, false, false, false, false, false, false, false, false, false, false, false, false,
      false, false, false, false, false, false, false, false, false, false, false, false, false, false);

    /// <summary>
    /// This is the value Default passes for the DFA helper hook.
    /// </summary>
    public const bool DEFAULT_DFA_VALUE = false;
    
    /// <summary>
    /// The parameter order is the contract, not the order in which the properties are declared. For
    /// example, Hook_SystemRuntimeType_IsGenericType_Method is declared among the RuntimeType flags
    /// but comes from the 56th and last argument. Adding a flag means adding a parameter, an
    /// assignment and a matching argument in both Default and DontHook, or the positional lists
    /// stop lining up.
    /// </summary>
    public InterpreterOptions(bool hookMethodsOnPrimitiveTypes,
      bool hookParseOnPrimitiveTypes,
      bool hookToStringOnPrimitiveTypes,
      bool hookCultureInfoMethods,
      bool hookGCMethods,
      bool hookGCAllocateNewArrayMethods,
      bool hookGAllocateUninitializedArrayMethod,
      bool hookBufferMemmoveMethod,
      bool hookBufferGenericMemmove,
      bool hookDateTimeToStringMethod,
      bool hookStringMethods,
      bool hookStringEndsWithMethod,
      bool hookStringCompareToMethod,
      bool hookCompilerServicesUnsafeMethods,
      bool hookRuntimeIntrinsicsMethods,
      bool hookSystemRuntimeTypeMethods,
      bool hookSystemRuntimeTypeToStringMethod,
      bool hookSystemRuntimeTypeIsEnumMethod,
      bool hookSystemRuntimeTypeMakeGenericTypeMethod,
      bool hookSystemTypeMethods,
      bool hookSystemTypeToStringMethod,
      bool hookSystemTypeGetIsValueTypeMethod,
      bool hookRuntimeHelpersMethods,
      bool hookSystemRuntimeTypeHandleMethods,
      bool hookSystemByReferenceMethods,
      bool hookRuntimeCompilerServicesJitHelpersMethods,
      bool hookSystemArrayMethods,
      bool hookSystemArrayGetLengthMethod,
      bool hookSystemArrayGetValueMethod,
      bool hookSystemArrayClearMethod,
      bool hookSystemArrayCopyMethod,
      bool hookSystemThreadingMonitorMethods,
      bool hookObjectMethods,
      bool hookValueTypeMethods,
      bool hookValueTypeEqualsMethod,
      bool hookSystemMathMethods,
      bool hookThreadingInterlockedMethods,
      bool hookSystemExceptionMethods,
      bool hookSystemExceptionGetStackTraceMethod,
      bool hookSystemEnumMethods,
      bool hookSystemEnumGetEnumInfoMethod,
      bool hookSystemEnumToUInt64Method,
      bool hookMemoryMarshalGetArrayDataReferenceMethod,
      bool hookSystemIntPtrOpExplicitMethod,
      bool hookThreadingThreadMethods,
      bool hookThreadingThreadGetDomainIDMethod,
      bool hookSystemActivatorMethods,
      bool hookSystemEnvironmentMethods,
      bool hookSystemEnvironmentGetResourceValueStringMethods,
      bool hookSystemEnvironmentGetResourceValueStringStringMethods,
      bool hookSystemSrMethods,
      bool hookSystemSrInternalGetResourceStringMethod,
      bool hookDfaHelperMethods,
      bool hookSystemNumericsVectorIsHardwareAcceleratedMethod,
      bool hookSystemEnumInternalGetCorElementTypeMethod,
      bool hookSystemRuntimeTypeIsGenericTypeMethod)
    {
      // One assignment per parameter, so every flag is set explicitly and none is left at the bool
      // default.
      HookMethodsOnPrimitiveTypes                                = hookMethodsOnPrimitiveTypes;
      Hook_Parse_OnPrimitiveTypes                                = hookParseOnPrimitiveTypes;
      Hook_ToString_OnPrimitiveTypes                             = hookToStringOnPrimitiveTypes;
      HookCultureInfoMethods                                     = hookCultureInfoMethods;
      HookGCMethods                                              = hookGCMethods;
      Hook_GC_AllocateNewArray_Methods                           = hookGCAllocateNewArrayMethods;
      Hook_GAllocateUninitializedArray_Method                    = hookGAllocateUninitializedArrayMethod;
      Hook_BufferMemmove_Method                                  = hookBufferMemmoveMethod;
      HookBufferGenericMemmove                                   = hookBufferGenericMemmove;
      Hook_DateTime_ToString_Method                              = hookDateTimeToStringMethod;
      HookStringMethods                                          = hookStringMethods;
      Hook_String_EndsWithMethod                                 = hookStringEndsWithMethod;
      Hook_String_CompareTo_Method                               = hookStringCompareToMethod;
      HookCompilerServicesUnsafeMethods                          = hookCompilerServicesUnsafeMethods;
      HookRuntimeIntrinsicsMethods                               = hookRuntimeIntrinsicsMethods;
      HookSystemRuntimeTypeMethods                               = hookSystemRuntimeTypeMethods;
      Hook_SystemRuntimeType_ToString_Method                     = hookSystemRuntimeTypeToStringMethod;
      Hook_SystemRuntimeType_IsEnum_Method                       = hookSystemRuntimeTypeIsEnumMethod;
      Hook_SystemRuntimeType_MakeGenericTypeMethod               = hookSystemRuntimeTypeMakeGenericTypeMethod;
      HookSystemTypeMethods                                      = hookSystemTypeMethods;
      Hook_SystemType_ToString_Method                            = hookSystemTypeToStringMethod;
      Hook_SystemType_getIsValueTypeMethod                       = hookSystemTypeGetIsValueTypeMethod;
      HookRuntimeHelpersMethods                                  = hookRuntimeHelpersMethods;
      HookSystemRuntimeTypeHandleMethods                         = hookSystemRuntimeTypeHandleMethods;
      HookSystemByReferenceMethods                               = hookSystemByReferenceMethods;
      HookRuntimeCompilerServicesJitHelpersMethods               = hookRuntimeCompilerServicesJitHelpersMethods;
      HookSystemArrayMethods                                     = hookSystemArrayMethods;
      Hook_SystemArray_GetLength_Method                          = hookSystemArrayGetLengthMethod;
      Hook_SystemArray_GetValue_Method                           = hookSystemArrayGetValueMethod;
      Hook_SystemArray_ClearMethod                               = hookSystemArrayClearMethod;
      Hook_SystemArray_CopyMethod                                = hookSystemArrayCopyMethod;
      HookSystemThreadingMonitorMethods                          = hookSystemThreadingMonitorMethods;
      HookObjectMethods                                          = hookObjectMethods;
      HookValueTypeMethods                                       = hookValueTypeMethods;
      Hook_ValueType_Equals_Method                               = hookValueTypeEqualsMethod;
      HookSystemMathMethods                                      = hookSystemMathMethods;
      HookThreadingInterlockedMethods                            = hookThreadingInterlockedMethods;
      HookSystemExceptionMethods                                 = hookSystemExceptionMethods;
      Hook_SystemException_GetStackTrace_Method                  = hookSystemExceptionGetStackTraceMethod;
      HookSystemEnumMethods                                      = hookSystemEnumMethods;
      HookSystemEnum_GetEnumInfo_Method                          = hookSystemEnumGetEnumInfoMethod;
      Hook_SystemEnum_ToUInt64_Method                            = hookSystemEnumToUInt64Method;
      HookMemoryMarshalGetArrayDataReferenceMethod               = hookMemoryMarshalGetArrayDataReferenceMethod;
      HookSystemIntPtrOp_ExplicitMethod                          = hookSystemIntPtrOpExplicitMethod;
      HookThreadingThreadMethods                                 = hookThreadingThreadMethods;
      Hook_ThreadingThread_GetDomainID_Method                    = hookThreadingThreadGetDomainIDMethod;
      HookSystemActivatorMethods                                 = hookSystemActivatorMethods;
      HookSystemEnvironmentMethods                               = hookSystemEnvironmentMethods;
      Hook_SystemEnvironment_GetResourceValue_String_Methods     = hookSystemEnvironmentGetResourceValueStringMethods;
      Hook_SystemEnvironment_GetResourceValue_String_String_Methods = hookSystemEnvironmentGetResourceValueStringStringMethods;
      HookSystemSRMethods                                        = hookSystemSrMethods;
      Hook_SystemSR_InternalGetResourceString_Method             = hookSystemSrInternalGetResourceStringMethod;
      Hook_DFAHelperMethods                                      = hookDfaHelperMethods;
      Hook_SystemNumericsVector_IsHardwareAccelerated_Method     = hookSystemNumericsVectorIsHardwareAcceleratedMethod;
      Hook_SystemEnum_InternalGetCorElementType_Method           = hookSystemEnumInternalGetCorElementTypeMethod;
      Hook_SystemRuntimeType_IsGenericType_Method                = hookSystemRuntimeTypeIsGenericTypeMethod;
    }
    /// <summary>
    /// Set from argument 1. Each flag is stored on its own, so clearing this general flag leaves
    /// the specific primitive-type flags that follow unchanged.
    /// </summary>
    public bool HookMethodsOnPrimitiveTypes
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 2, with the next property taking argument 3. They are independent of
    /// HookMethodsOnPrimitiveTypes here.
    /// </summary>
    public bool Hook_Parse_OnPrimitiveTypes
    {
      get;
      set;
    }
    public bool Hook_ToString_OnPrimitiveTypes
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 4.
    /// </summary>
    public bool HookCultureInfoMethods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 5. The two GC-related flags after it take arguments 6 and 7.
    /// </summary>
    public bool HookGCMethods
    {
      get;
      set;
    }
    public bool Hook_GC_AllocateNewArray_Methods
    {
      get;
      set;
    }
    public bool Hook_GAllocateUninitializedArray_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Arguments 8 and 9 feed this flag and HookBufferGenericMemmove. Argument 10 feeds
    /// Hook_DateTime_ToString_Method.
    /// </summary>
    public bool Hook_BufferMemmove_Method
    {
      get;
      set;
    }
    public bool HookBufferGenericMemmove
    {
      get;
      set;
    }
    public bool Hook_DateTime_ToString_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 11. The EndsWith and CompareTo flags after it take 12 and 13 and are stored
    /// separately from it.
    /// </summary>
    public bool HookStringMethods
    {
      get;
      set;
    }
    public bool Hook_String_EndsWithMethod
    {
      get;
      set;
    }
    public bool Hook_String_CompareTo_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Arguments 14 and 15 feed this flag and HookRuntimeIntrinsicsMethods.
    /// </summary>
    public bool HookCompilerServicesUnsafeMethods
    {
      get;
      set;
    }
    public bool HookRuntimeIntrinsicsMethods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 16. The RuntimeType ToString, IsEnum and MakeGenericType flags take 17, 18 and 19.
    /// </summary>
    public bool HookSystemRuntimeTypeMethods
    {
      get;
      set;
    }
    public bool Hook_SystemRuntimeType_ToString_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Declared here but set from the 56th constructor argument, the last value in both presets.
    /// </summary>
    public bool Hook_SystemRuntimeType_IsGenericType_Method
    {
      get;
      set;
    }
    public bool Hook_SystemRuntimeType_IsEnum_Method
    {
      get;
      set;
    }
    public bool Hook_SystemRuntimeType_MakeGenericTypeMethod
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 20. The two SystemType flags after it take 21 and 22.
    /// </summary>
    public bool HookSystemTypeMethods
    {
      get;
      set;
    }
    public bool Hook_SystemType_ToString_Method
    {
      get;
      set;
    }
    public bool Hook_SystemType_getIsValueTypeMethod
    {
      get;
      set;
    }
    /// <summary>
    /// Arguments 23 to 26 run in declaration order from here through
    /// HookRuntimeCompilerServicesJitHelpersMethods.
    /// </summary>
    public bool HookRuntimeHelpersMethods
    {
      get;
      set;
    }
    public bool HookSystemRuntimeTypeHandleMethods
    {
      get;
      set;
    }
    public bool HookSystemByReferenceMethods
    {
      get;
      set;
    }
    public bool HookRuntimeCompilerServicesJitHelpersMethods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 27. GetLength, GetValue, Clear and Copy take 28 to 31.
    /// </summary>
    public bool HookSystemArrayMethods
    {
      get;
      set;
    }
    public bool Hook_SystemArray_GetLength_Method
    {
      get;
      set;
    }
    public bool Hook_SystemArray_GetValue_Method
    {
      get;
      set;
    }
    public bool Hook_SystemArray_ClearMethod
    {
      get;
      set;
    }
    public bool Hook_SystemArray_CopyMethod
    {
      get;
      set;
    }
    /// <summary>
    /// Arguments 32 to 37 run in declaration order from here through
    /// HookThreadingInterlockedMethods. ValueType Equals is argument 35.
    /// </summary>
    public bool HookSystemThreadingMonitorMethods
    {
      get;
      set;
    }
    public bool HookObjectMethods
    {
      get;
      set;
    }
    public bool HookValueTypeMethods
    {
      get;
      set;
    }
    public bool Hook_ValueType_Equals_Method
    {
      get;
      set;
    }
    public bool HookSystemMathMethods
    {
      get;
      set;
    }
    public bool HookThreadingInterlockedMethods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 38, with GetStackTrace at 39.
    /// </summary>
    public bool HookSystemExceptionMethods
    {
      get;
      set;
    }
    public bool Hook_SystemException_GetStackTrace_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 40. GetEnumInfo and ToUInt64 take 41 and 42.
    /// </summary>
    public bool HookSystemEnumMethods
    {
      get;
      set;
    }
    public bool HookSystemEnum_GetEnumInfo_Method
    {
      get;
      set;
    }
    public bool Hook_SystemEnum_ToUInt64_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Declared with the Enum flags but set from argument 55, the second to last.
    /// </summary>
    public bool Hook_SystemEnum_InternalGetCorElementType_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 43, with the IntPtr flag at 44.
    /// </summary>
    public bool HookMemoryMarshalGetArrayDataReferenceMethod
    {
      get;
      set;
    }
    public bool HookSystemIntPtrOp_ExplicitMethod
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 45, with GetDomainID at 46. Activator is 47.
    /// </summary>
    public bool HookThreadingThreadMethods
    {
      get;
      set;
    }
    public bool Hook_ThreadingThread_GetDomainID_Method
    {
      get;
      set;
    }
    public bool HookSystemActivatorMethods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 48. The one- and two-string GetResourceValue flags take 49 and 50.
    /// </summary>
    public bool HookSystemEnvironmentMethods
    {
      get;
      set;
    }
    public bool Hook_SystemEnvironment_GetResourceValue_String_Methods
    {
      get;
      set;
    }
    public bool Hook_SystemEnvironment_GetResourceValue_String_String_Methods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 51, with InternalGetResourceString at 52.
    /// </summary>
    public bool HookSystemSRMethods
    {
      get;
      set;
    }
    public bool Hook_SystemSR_InternalGetResourceString_Method
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 53. This is the one value Default takes from DEFAULT_DFA_VALUE instead of a literal
    /// true.
    /// </summary>
    public bool Hook_DFAHelperMethods
    {
      get;
      set;
    }
    /// <summary>
    /// Argument 54.
    /// </summary>
    public bool Hook_SystemNumericsVector_IsHardwareAccelerated_Method
    {
      get;
      set;
    }
  }
}
