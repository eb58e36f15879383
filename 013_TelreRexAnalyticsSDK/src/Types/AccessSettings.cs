/*
 * Holds two string-to-string maps, Admins and Users, and each one starts out empty rather than
 * null.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK.Types
{
    public class AccessSettings
    {
		public Dictionary<string, string> Admins { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Users { get; set; } = new Dictionary<string, string>();
    }
}
