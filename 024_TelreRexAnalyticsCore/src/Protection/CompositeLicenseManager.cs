/*
 * Forwards License to the first license source whose constructor does not throw. A factory that
 * throws is skipped, and if every factory throws, construction fails with NotSupportedException.
 */
using TelreRex.Analytics.Core.Configuration;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Protection
{
    public sealed class CompositeLicenseManager : ILicenseManager
    {
        private readonly ILicenseManager _impl;

        public ServerInformation License => _impl.License;

        public CompositeLicenseManager()
        {
            foreach (Func<ILicenseManager> parts in Parts)
            {
                try
                {
                    _impl = parts.Invoke();
                    break;
                }
                catch (Exception)
                {

                }
            }

            if (_impl == null)
            {
                throw new NotSupportedException("License is not supported");
            }
        }

        /// <summary>
        /// Order matters: the demo-file manager is reached only when the hardware-key manager's
        /// constructor throws.
        /// </summary>
        private static IEnumerable<Func<ILicenseManager>> Parts { get; } = new Func<ILicenseManager>[]
        {
            new Func<ILicenseManager>(() => new HaspLicenseManager()),
            new Func<ILicenseManager>(() => new DemoLicenseManager())
        };
    }
}
