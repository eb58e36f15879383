/*
 * Holds access settings for one audio channel: the base class is built from a TelreRexAccess
 * value, and this class adds the channel id. Clone goes through a private copy constructor that
 * hands the instance to the base and copies ChannelID.
 */
namespace TelreRex.Settings.Security
{
    public class AudioAccessSettings : TelreRexAccessSettings
    {
        public int ChannelID { get; }

        public AudioAccessSettings(int channelID, TelreRexAccess original) : base(original)
        {
            ChannelID = channelID;
        }

        private AudioAccessSettings(AudioAccessSettings original) : base(original)
        {
            ChannelID = original.ChannelID;
        }

        public AudioAccessSettings Clone()
        {
            return new AudioAccessSettings(this);
        }

        /// <summary>
        /// Compares only Play and Read, so settings for two different channels with the same access
        /// are equal. GetHashCode hashes the same two values to stay consistent, and unchecked lets
        /// the multiply wrap on overflow.
        /// </summary>
        protected bool Equals(AudioAccessSettings other)
        {
            return Play.Equals(other.Play)
                   && Read.Equals(other.Read);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((AudioAccessSettings) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Play.GetHashCode() * 397) ^ Read.GetHashCode();
            }
        }
    }
}
