/*
 * Protects strings with Windows DPAPI at machine scope and no extra entropy, and returns Base64
 * text. Protected values decrypt on the same machine under any user account.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace TelreRex.Client.Models
{
	public class EncryptedStorage
	{
		private Func<string, byte[]> ToBytes { get; } = Encoding.UTF8.GetBytes;

		private Func<byte[], string> FromBytes { get; } = Encoding.UTF8.GetString;

		private byte[] Entropy { get; }

		private DataProtectionScope Scope { get; }

		public EncryptedStorage()
		{
			Entropy = null;
			Scope = DataProtectionScope.LocalMachine;
		}

		public string Encrypt (string value)
		{
			// A null value passes through as null, whereas Decrypt throws on null from
			// Convert.FromBase64String.
			var res = value == null ? null : ToBytes(value);
			res = res == null ? null : ProtectedData.Protect(res, Entropy, Scope);
			return res == null ? null : Convert.ToBase64String(res);
		}

		public string Decrypt (string cryptedValue)
		{
			byte[] res = Convert.FromBase64String(cryptedValue);
			res = ProtectedData.Unprotect(res, Entropy, Scope);
			return FromBytes(res);
		}
	}
}
