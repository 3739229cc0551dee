/*
 * Module-level attribute, allowed once and not inherited, holding the version number passed to its
 * constructor.
 */
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed partial class RefSafetyRulesAttribute : Attribute
{
    public readonly int Version;

    public RefSafetyRulesAttribute(int d)
    {
        Version = d;
    }
}
