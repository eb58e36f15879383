using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace TelreRex.Client.SDK
{
    /// <summary>
    /// Local security settings of the client: the common restrictions and the permissions of each
    /// user. The client reads them (LocalSecurityService), the settings program edits them.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SecurityModel : NotifyObject
    {
        [DataMember]
        private CommonSecuritySettings _commonSecuritySettings = new();

        [DataMember]
        private ObservableCollection<SecurityUser> _securityUsers = new();

        public CommonSecuritySettings CommonSecuritySettings
        {
            get => _commonSecuritySettings;
            set => SetProperty(ref _commonSecuritySettings, value);
        }

        public ObservableCollection<SecurityUser> SecurityUsers => _securityUsers;

        /// <summary>
        /// No restrictions and no listed users: every user that logs in has all permissions.
        /// </summary>
        public static SecurityModel Default() => new SecurityModel();
    }
}
