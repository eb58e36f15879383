using System.Runtime.Serialization;

namespace TelreRex.Client.SDK
{
    /// <summary>
    /// Restrictions of the client that hold for every user.
    /// </summary>
    [DataContract(Namespace = "")]
    public class CommonSecuritySettings : NotifyObject
    {
        [DataMember]
        private bool _needWatermark;

        [DataMember]
        private bool _blockTabConnections;

        public bool NeedWatermark
        {
            get => _needWatermark;
            set => SetProperty(ref _needWatermark, value);
        }

        public bool BlockTabConnections
        {
            get => _blockTabConnections;
            set => SetProperty(ref _blockTabConnections, value);
        }
    }
}
