/*
 * Holds four string constants, each equal to its own identifier, so these names are written once
 * as text.
 */
namespace DebuggingHelp
{
    public static class TargetDebuggingHelperMemberNames
    {
        public const string GetMscorlibLocation = "GetMscorlibLocation";
        public const string GetTypeFromName = "GetTypeFromName";
        public const string CreateLambdaDebuggingHelperInstance = "CreateLambdaDebuggingHelperInstance";
        /// <summary>
        /// Keep value and identifier identical when renaming either, since each constant's text is
        /// meant to equal its name.
        /// </summary>
        public const string GetAllPossibleExtensionsContainerNames = "GetAllPossibleExtensionsContainerNames";
    }
}
