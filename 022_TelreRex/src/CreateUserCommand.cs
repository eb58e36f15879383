/*
 * CREATE command body that describes a new user.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class CreateUserCommand : CreateCommand
	{
		[NotNull]
		public string Login { get; }
		[NotNull]
		public string Password { get; }
		public int AccessLevel { get; }

		public CreateUserCommand(
			[NotNull] string login,
			[NotNull] string password,
			int accessLevel)
		{
			Login = login ?? throw new ArgumentNullException(nameof(login));
			Password = password ?? throw new ArgumentNullException(nameof(password));
			AccessLevel = accessLevel;
		}

		protected override string GetText()
		{
			// Login and password go inside double quotes and the level as a decimal, so login a,
			// password b and level 2 give user "a" "b" 2.
			return $"user \"{Login}\" \"{Password}\" {AccessLevel}";
		}
	}
}
