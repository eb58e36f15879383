/*
 * Parses text packets of the form tag, space, payload into messages. Process decodes the body,
 * splits it at the first space, and hands signal payloads to SignalFactory and value payloads to
 * ValueReply; any other tag gives null. SignalFactory compares a leading token of the payload with
 * its signal names and builds the matching signal type from the rest, so adding a signal means
 * adding a constant and a case.
 */
using System.Collections.Generic;
using TelreRex.Utils;

namespace TelreRex
{
    class TextMessageProcessor : IPacketProcessor
    {
        private const string SignalIdentifier = "signal";
        private const string ValueIdentifier = "value";
        
        /// <summary>
        /// The only separator between tag and value is a single space character.
        /// </summary>
        private static readonly char[] MessageSeparator = {' '};
        /// <summary>
        /// packetType is not consulted; Reply, Event and Motion bodies are all decoded the same
        /// way.
        /// </summary>
        public TelreRexMessage Process(PacketType packetType, byte[] body)
        {
            var kvp = DecodeTextBody(body);
            // Tags are compared case-sensitively, so only lowercase signal and value match.
            switch (kvp.Key)
            {
                case SignalIdentifier:
                    return SignalFactory.Parse(kvp.Value);
                case ValueIdentifier:
                    return new ValueReply(kvp.Value);
            }

            return null;
        }

        private static KeyValuePair<string, string> DecodeTextBody(byte[] body)
        {
            var decodedBody = TelreRexEncoding.Instance.GetString(body);
            // Splitting with a count of 2 keeps any further spaces inside the value; for example,
            // value a b gives tag value and value a b.
            var tokens = decodedBody.Split(MessageSeparator, 2);
            var tag = tokens[0];
            // A body with no space yields one token, so this index throws
            // IndexOutOfRangeException.
            var value = tokens[1];
            return new KeyValuePair<string, string>(tag, value);
        }
    
        private static class SignalFactory
        {
            #region Not identified signals

            /// <summary>
            /// The constants below are the signal names compared against the token read from a
            /// signal payload.
            /// </summary>
            private const string Login = "login";
            private const string NoSignal = "nosignal";
            private const string Detector = "detector";
            private const string PredDetector = "preddetector";

            private const string Removed = "removed";

            #endregion

            #region Signals from archive process

            private const string AddFile = "addfile";
            private const string RmFile = "rmfile";

            #endregion

            private const string IpCam = "ipcam";

            #region Resource manager signals

            private const string IpConflictResolve = "ipconflictresolve";
            private const string IpConflictCreate = "ipconflictmake";
            /// <summary>
            /// These names are matched case-sensitively as written, so Rcp does not match rcp.
            /// </summary>
            private const string Rcp = "Rcp";
            private const string Rrm = "Rrm";
            private const string Rmnt = "Rmnt";
            private const string Rumnt = "Rumnt";
            private const string CamIO = "camIO";
            private const string Uplink = "uplink";
            private const string Update = "update";
            private const string Access = "access";
            private const string Resource = "resource";
            private const string Password = "password";
            private const string Nonce = "nonce";
            private const string Player = "player";
            private const string AuthClient = "authclient";

            #endregion

            /// <summary>
            /// Compares the token returned by GetTokenOrReminder('=') with the signal names, then
            /// passes the tokenizer's remainder to the matching constructor or factory; an
            /// unrecognised name returns null.
            /// </summary>
            public static TelreRexMessage Parse(string text)
            {
                var tokenizer = new StringTokenizer(text);
                var signalArgsUnknownType = tokenizer.GetTokenOrReminder('=');
                switch (signalArgsUnknownType)
                {
                    case Login:
                        return new LoginSignal(tokenizer.GetReminder());

                    case NoSignal:
                        return new NoSignalSignal(tokenizer.GetReminder());

                    case Detector:
                        // If TryGetNumber returns null, the detector signal is dropped and null is
                        // returned.
                        var val = tokenizer.TryGetNumber();
                        if (val == null)
                            return null;
                        var restore = tokenizer.GetReminder();
                        // When the remainder is exactly =0 the detector is reported as restored;
                        // any other remainder, including an empty one, gives a DetectorSignal for
                        // that number.
                        return restore == "=0"
                            ? (TelreRexMessage) new SignalRestoreSignal(val.Value)
                            : new DetectorSignal(val.Value);

                    case PredDetector:
                        return new PredDetectorSignal(tokenizer.GetReminder());

                    case Removed:
                        return new RemovedSignal(tokenizer.GetReminder());

                    case AddFile:
                        return new AddFileSignal(tokenizer.GetReminder());
                    case RmFile:
                        return new RemoveFileSignal(tokenizer.GetReminder());

                    case IpCam:
                        return new IPCameraSignal(tokenizer.GetReminder());
                    case IpConflictResolve:
                        return new IpConflictResolveSignal(tokenizer.GetReminder());

                    case IpConflictCreate:
                        return new IpConflictCreateSignal(tokenizer.GetReminder());
                    case Rcp:
                        return new CopyFilesProgressSignal(tokenizer.GetReminder());
                    case Rrm:
                        return new RemoveFilesProgressSignal(tokenizer.GetReminder());
                    case Rmnt:
                        return new DiskMountSignal(tokenizer.GetReminder());
                    case Rumnt:
                        return new DiskUnmountSignal(tokenizer.GetReminder());
                    case CamIO:
                        return new ChannelIOSignal(tokenizer.GetReminder());
                    case Uplink:
                        return new UplinkSignal(tokenizer.GetReminder());
                    case Update:
                        return new FirmwareUpdateSignal(tokenizer.GetReminder());
                    case Resource:
                        return new ResourceSignal(tokenizer.GetReminder());
                    case Access:
                        // Access goes through a static Create factory instead of a constructor,
                        // unlike its neighbours.
                        return AccessSignal.Create(tokenizer.GetReminder());
                    case Password:
                        return new PasswordSignal(tokenizer.GetReminder());
                    case Nonce:
                        return new NonceSignal(tokenizer.GetReminder());
                    case Player:
                        return new PlayerSignal(tokenizer.GetReminder());
                    case AuthClient:
                        return new AuthClientSignal(tokenizer.GetReminder());

                    default:
                        return null;
                }
            }
        }
    }
}
