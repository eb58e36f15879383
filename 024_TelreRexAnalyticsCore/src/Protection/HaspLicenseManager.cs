using System.Text;
using Newtonsoft.Json;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Protection
{
    /// <summary>
    /// Builds the licence from the signed licence that a HASP dongle holds in its read-only file.
    /// Throws when no dongle can be logged into or its licence is not verified, so that
    /// CompositeLicenseManager tries the next source.
    /// </summary>
    internal sealed class HaspLicenseManager : ILicenseManager
    {
        /// <summary>
        /// The vendor code that opens the product's dongles is not part of this code.
        /// </summary>
        private const string VendorCode = "";

        public ServerInformation License { get; }

        public HaspLicenseManager()
        {
            uint handle = 0;
            var status = Hasp.hasp_basic.hasp_login(Hasp.hasp_feature_ids.HASP_DEFAULT_FID, VendorCode, ref handle);
            if (status != Hasp.hasp_error_codes.HASP_STATUS_OK)
                throw new InvalidOperationException("HASP dongle: " + status);

            try
            {
                uint size = 0;
                Check(Hasp.hasp_basic.hasp_get_size(handle, Hasp.hasp_file_ids.HASP_FILEID_RO, ref size));
                var bytes = new byte[size];
                Check(Hasp.hasp_basic.hasp_read(handle, Hasp.hasp_file_ids.HASP_FILEID_RO, 0, size, bytes));

                var file = JsonConvert.DeserializeObject<SoftLicenseFile>(LicenseChecker.GetLicenseText(bytes))
                           ?? throw new InvalidOperationException("HASP dongle: empty licence");
                var errors = new StringBuilder();
                License = new ServerInformation(handle.ToString(), file.MaxChannelsCount, file.MaxExternalChannelsCount,
                    DemoLicenseReader.GetModules(file.Modules, errors), DemoLicenseReader.GetOptions(file.Options, errors),
                    DemoLicenseReader.GetReports(file.Reports, errors), file.Expiration, LicenseType.Hasp);
            }
            finally
            {
                Hasp.hasp_basic.hasp_logout(handle);
            }
        }

        private static void Check(Hasp.hasp_error_codes status)
        {
            if (status != Hasp.hasp_error_codes.HASP_STATUS_OK)
                throw new InvalidOperationException("HASP dongle: " + status);
        }
    }
}
