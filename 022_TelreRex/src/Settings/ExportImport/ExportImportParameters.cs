/*
 * Holds the user's choices for which groups of settings an export or import copies.
 * ExportImportFilter reads these for every key, with one flag per channel in
 * ShouldChannelSettingsBeCopied.
 */
namespace TelreRex.Settings.ExportImport
{
    public class ExportImportParameters
    {
        public bool ShouldNamesBeCopied { get; set; }
        public bool ShouldNetworkBeCopied { get; set; }
        public bool ShouldMacrosAndEventsBeCopied { get; set; }
        public bool ShouldRegisterInfoBeCopied { get; set; }
        public bool ShouldServerSettingsBeCopied { get; set; }
        public bool[] ShouldChannelSettingsBeCopied { get; set; }

        /// <summary>
        /// Fixed at true, so camera passwords of a selected channel are always copied.
        /// </summary>
        internal bool ShouldPasswordsBeCopied => true;

        /// <summary>
        /// Copies the channel array too, so the clone's channel selection can change independently;
        /// a null array stays null.
        /// </summary>
        public ExportImportParameters Clone() => new ExportImportParameters()
        {
            ShouldNamesBeCopied = ShouldNamesBeCopied,
            ShouldNetworkBeCopied = ShouldNetworkBeCopied,
            ShouldMacrosAndEventsBeCopied = ShouldMacrosAndEventsBeCopied,
            ShouldRegisterInfoBeCopied = ShouldRegisterInfoBeCopied,
            ShouldServerSettingsBeCopied = ShouldServerSettingsBeCopied,
            ShouldChannelSettingsBeCopied = (bool[])ShouldChannelSettingsBeCopied?.Clone()
        };
    }
}
