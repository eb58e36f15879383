/*
 * Security checker for an uplinked server that grants every permission. Each check returns true
 * for any channel or audio input, and the constructor keeps nothing from its server argument.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class UplinkedServerSecurityChecker : ISecurityChecker
    {
        public UplinkedServerSecurityChecker([System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedParameter.Local")] UplinkedServer server)
        {
            
        }
        
        /// <summary>
        /// Server and log rights are likewise unconditional.
        /// </summary>
        public bool CanConnectServer() => true;

        public bool CanSetupServer() => true;

        public bool CanPlayServerArchive() => true;

        public bool CanControlServer() => true;

        public bool CanReadLog() => true;

        public bool CanPlayLogArchive() => true;

        public bool CanConnectChannel(TelreRexChannel channel) => true;

        public bool CanControlCamera(TelreRexChannel channel) => true;

        public bool CanPlayChannelArchive(TelreRexChannel channel) => true;

        public bool CanSetupChannel(TelreRexChannel channel) => true;

        // We do not have all information about audio inputs, so return true
        public bool CanConnectAudio(AudioInputProperties audio) => true;

        public bool CanPlayAudioArchive(AudioInputProperties audio) => true;
    }
}
