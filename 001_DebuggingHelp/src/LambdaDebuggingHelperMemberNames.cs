/*
 * Holds string constants whose values exactly match their own identifiers, giving one place to
 * refer to these names as text.
 */
namespace DebuggingHelp
{
    public static class LambdaDebuggingHelperMemberNames
    {
        public const string LoadAssemblyAndPrepareLambdas = "LoadAssemblyAndPrepareLambdas";
        public const string SetValues = "SetValues";
        public const string GetDelegate = "GetDelegate";
    }
}
