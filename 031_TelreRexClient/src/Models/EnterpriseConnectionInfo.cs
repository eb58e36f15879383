/*
 * A Credential carrying an enterprise server address. TryCreate builds one only when the address
 * is non-null and the inherited login and password check succeeds; otherwise it returns false and
 * null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace TelreRex.Client.Models
{
	public class EnterpriseConnectionInfo: Credential
	{
		[XmlAttribute]
		public Uri ServerAddress { get; set; }

		private EnterpriseConnectionInfo() { }
		private EnterpriseConnectionInfo(Uri serverAddress, Credential credential)
			: base(credential.Login, credential.Password)
		{
			ServerAddress = serverAddress;
		}

		/// <summary>
		/// Clears login and password but keeps the address.
		/// </summary>
		public void ResetCredential()
		{
			Login    = null;
			Password = null;
		}

		public static bool TryCreate(Uri serverAddress, string login, string password, [NotNullWhen(true)] out EnterpriseConnectionInfo enterpriseCredential)
		{
			if (serverAddress == null || !TryCreate(login, password, out var credential))
			{
				enterpriseCredential = null;
				return false;
			}

			enterpriseCredential = new EnterpriseConnectionInfo(serverAddress, credential);
			return true;
		}
	}
}
