namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// How the virtual test archives (.vtd) are opened. The password of the product's own archives
    /// is not part of this code: unset, archives without a password open.
    /// </summary>
    public static class VirtualTestsArchiveProvider
    {
        public static string Password { get; set; }
    }
}
