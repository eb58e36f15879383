/*
 * Server-wide access settings built from a TelreRexAccess value; Clone copies through a private
 * constructor that passes the instance to the base.
 */
namespace TelreRex.Settings.Security
{
    public class ServerAccessSettings : TelreRexAccessSettings
    {
        public ServerAccessSettings(TelreRexAccess original) : base(original)
        {
        }

        private ServerAccessSettings(ServerAccessSettings original) : base(original)
        {
        }
        
        public ServerAccessSettings Clone()
        {
            return new ServerAccessSettings(this);
        }
    }
}
