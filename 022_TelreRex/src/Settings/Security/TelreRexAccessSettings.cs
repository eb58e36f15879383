using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Settings.Security
{
    /// <summary>
    /// Editable copy of the access levels that a right (play, PTZ, read, write) of the server, a
    /// channel or an audio input needs.
    /// </summary>
    public abstract class TelreRexAccessSettings : NotifyObject, ITelreRexAccessSettings
    {
        private AccessLevel _play;
        private AccessLevel _ptz;
        private AccessLevel _read;
        private AccessLevel _write;

        protected TelreRexAccessSettings(TelreRexAccess original)
        {
            _play = original.Play;
            _ptz = original.PTZ;
            _read = original.Read;
            _write = original.Write;
        }

        protected TelreRexAccessSettings(TelreRexAccessSettings original)
        {
            _play = original.Play;
            _ptz = original.PTZ;
            _read = original.Read;
            _write = original.Write;
        }

        public AccessLevel Play { get => _play; set => SetProperty(ref _play, value, nameof(Play)); }

        public AccessLevel PTZ { get => _ptz; set => SetProperty(ref _ptz, value, nameof(PTZ)); }

        public AccessLevel Read { get => _read; set => SetProperty(ref _read, value, nameof(Read)); }

        public AccessLevel Write { get => _write; set => SetProperty(ref _write, value, nameof(Write)); }

        protected bool LevelsEqual(TelreRexAccessSettings other)
            => other != null && Play == other.Play && PTZ == other.PTZ && Read == other.Read && Write == other.Write;

        public override bool Equals(object obj) => obj is TelreRexAccessSettings other && obj.GetType() == GetType() && LevelsEqual(other);

        public override int GetHashCode() => HashCode.Combine(Play, PTZ, Read, Write);
    }

    /// <summary>
    /// The access levels of a channel's video, with those of its audio input.
    /// </summary>
    public class ChannelAccessSettings : TelreRexAccessSettings
    {
        public ChannelAccessSettings(int channelID, TelreRexAccess video, TelreRexAccess audio) : base(video)
        {
            ChannelID = channelID;
            Audio = new AudioAccessSettings(channelID, audio);
        }

        private ChannelAccessSettings(ChannelAccessSettings original) : base(original)
        {
            ChannelID = original.ChannelID;
            Audio = original.Audio.Clone();
        }

        public int ChannelID { get; }

        public AudioAccessSettings Audio { get; }

        public ChannelAccessSettings Clone() => new(this);

        public override bool Equals(object obj)
            => obj is ChannelAccessSettings other && ChannelID == other.ChannelID && LevelsEqual(other) && Audio.Equals(other.Audio);

        public override int GetHashCode() => ChannelID;
    }
}
