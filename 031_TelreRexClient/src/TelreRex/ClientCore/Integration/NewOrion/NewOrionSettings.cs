using System;
using System.Runtime.Serialization;

namespace TelreRex.ClientCore.Integration.NewOrion
{
	using DataContractAttribute = System.Runtime.Serialization.DataContractAttribute;
	using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;
	using Client.SDK;

	[DataContract(Namespace = "")]
	public class NewOrionSettings
	{
		private const string SectionName = "NewOrionInteraction";

		[DataMember]
		public bool IsEnabled { get; private set; }
		[DataMember]
		public string RemoteHost { get; private set; } = null!;
		[DataMember]
		public int RemotePort { get; private set; }
		[DataMember]
		public string Login { get; private set; }
		[DataMember]
		public string Password { get; private set; }

		public NewOrionSettings(bool isEnabled, string remoteHost, int remotePort, string login, string password)
		{
			IsEnabled = isEnabled;
			RemoteHost = remoteHost;
			RemotePort = remotePort;
			Login = login;
			Password = password;
		}

		public static NewOrionSettings Read(ISettingsStorage settingsStorage)
		{
			if (settingsStorage == null)
			{
				throw new ArgumentNullException(nameof(settingsStorage));
			}

			return settingsStorage.Deserialize(SectionName, () => new NewOrionSettings(false, string.Empty, 0, string.Empty, string.Empty));
		}

		public void Save(ISettingsStorage settingsStorage)
		{
			if (settingsStorage == null)
			{
				throw new ArgumentNullException(nameof(settingsStorage));
			}
			settingsStorage.Serialize(this, SectionName);
		}
	}
}
