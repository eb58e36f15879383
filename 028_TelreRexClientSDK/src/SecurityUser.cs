using System.Runtime.Serialization;

namespace TelreRex.Client.SDK
{
    /// <summary>
    /// The permissions of one user of the client, found by the name the user logs in with.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SecurityUser : NotifyObject
    {
        [DataMember]
        private string _name;

        [DataMember]
        private bool _login;

        [DataMember]
        private bool _exportVideo;

        [DataMember]
        private bool _exportSnapshots;

        [DataMember]
        private bool _exportReport;

        [DataMember]
        private bool _editProfile;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Login
        {
            get => _login;
            set => SetProperty(ref _login, value);
        }

        public bool ExportVideo
        {
            get => _exportVideo;
            set => SetProperty(ref _exportVideo, value);
        }

        public bool ExportSnapshots
        {
            get => _exportSnapshots;
            set => SetProperty(ref _exportSnapshots, value);
        }

        public bool ExportReport
        {
            get => _exportReport;
            set => SetProperty(ref _exportReport, value);
        }

        public bool EditProfile
        {
            get => _editProfile;
            set => SetProperty(ref _editProfile, value);
        }

        public static SecurityUser CreateAllPermissions(string name) => Create(name, true);

        public static SecurityUser CreateNonePermissions(string name) => Create(name, false);

        private static SecurityUser Create(string name, bool allowed) => new SecurityUser
        {
            Name = name,
            Login = allowed,
            ExportVideo = allowed,
            ExportSnapshots = allowed,
            ExportReport = allowed,
            EditProfile = allowed
        };
    }
}
