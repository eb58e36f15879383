namespace MahApps.Metro.IconPacks.TelreRex
{
    /// <summary>
    /// An event icon of the TelreRex pack, chosen by Kind; TelreRexIconExtension gives it in XAML.
    /// </summary>
    public class PackIconTelreRex : PackIconControlBase<PackIconTelreRexKind>
    {
        protected override string GetPathData(PackIconTelreRexKind kind)
        {
            string pathData = null;
            PackIconTelreRexDataFactory.DataIndex.Value?.TryGetValue(kind, out pathData);
            return pathData;
        }
    }
}
