namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed partial class RefSafetyRulesAttribute : Attribute
{
    /// <summary>
    /// Takes the ref safety rules version the module is built under.
    /// </summary>
    public RefSafetyRulesAttribute(int version)
    {
        this.Version = version;
    }
}
