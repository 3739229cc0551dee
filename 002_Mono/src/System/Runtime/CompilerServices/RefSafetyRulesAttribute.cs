namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Records the version of the ref safety rules a module was compiled with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        /// <summary>
        /// The compiler applies this to the module and passes the ref safety rules version; it is
        /// stored as given.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
