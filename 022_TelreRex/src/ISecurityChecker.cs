/*
 * Permission queries returning bool: server-wide checks take no arguments, while channel checks
 * take a TelreRexChannel and audio checks an AudioInputProperties.
 */
namespace TelreRex {
	public interface ISecurityChecker {
		bool CanConnectServer();
		bool CanSetupServer();
		bool CanPlayServerArchive();
		bool CanControlServer();
		bool CanReadLog();
		bool CanPlayLogArchive();

		bool CanConnectChannel(TelreRexChannel channel);
		bool CanControlCamera(TelreRexChannel channel);
		bool CanPlayChannelArchive(TelreRexChannel channel);
		bool CanSetupChannel(TelreRexChannel channel);

		bool CanConnectAudio(AudioInputProperties audio);
		bool CanPlayAudioArchive(AudioInputProperties audio);
	}
}
