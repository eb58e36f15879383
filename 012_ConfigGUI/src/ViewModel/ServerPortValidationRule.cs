/*
 * WPF validation rules for server connection fields. Each rule treats the bound value as a string
 * and fails with a message when it is null or blank; port and host then apply one format check,
 * while login and password check presence only.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ConfigGUI.ViewModel;

public class ServerPortValidationRule : ValidationRule
{
	public override ValidationResult Validate(object value, CultureInfo cultureInfo)
	{
		string? data = (string?)value;

		if(string.IsNullOrWhiteSpace(data))
			return new ValidationResult(false, "Порт не указан");

		// NumberStyles.None accepts digits only, so signs, spaces and separators fail, and values
		// above 65535 fail by overflow; for example "8080" passes, while "+80" and "70000" do not.
		if(!ushort.TryParse(data, NumberStyles.None, CultureInfo.CurrentCulture, out _))
			return new ValidationResult(false, $"Порт не является числом, которое входит в диапозон от {ushort.MinValue} до {ushort.MaxValue}");

		return new ValidationResult(true, null);
	}
}

public class ServerHostValidationRule : ValidationRule
{
	public override ValidationResult Validate(object value, CultureInfo cultureInfo)
	{
		string? data = (string?)value;

		if(string.IsNullOrWhiteSpace(data))
			return new ValidationResult(false, "Хост не указан");

		// Literal IP addresses are accepted first; anything else must pass Uri.CheckHostName.
		if(System.Net.IPAddress.TryParse(data, out _))
			return new ValidationResult(true, null);

		UriHostNameType host = Uri.CheckHostName(data);

		// Unknown is the only rejected kind, and any value outside the listed ones throws.
		return host switch
		{
			UriHostNameType.Unknown => new ValidationResult(false, "Хост указан неверно"),
			UriHostNameType.Basic   => new ValidationResult(true, null),
			UriHostNameType.Dns     => new ValidationResult(true, null),
			UriHostNameType.IPv4    => new ValidationResult(true, null),
			UriHostNameType.IPv6    => new ValidationResult(true, null),
			_                       => throw new ArgumentOutOfRangeException()
		};
	}
}

public class ServerLoginValidationRule : ValidationRule
{
	public override ValidationResult Validate(object value, CultureInfo cultureInfo)
	{
		string? data = (string?)value;

		if(string.IsNullOrWhiteSpace(data))
			return new ValidationResult(false, "Логин не указан");

		return new ValidationResult(true, null);
	}
}

public class ServerPasswordValidationRule : ValidationRule
{
	public override ValidationResult Validate(object value, CultureInfo cultureInfo)
	{
		string? data = (string?)value;

		if(string.IsNullOrWhiteSpace(data))
			return new ValidationResult(false, "Пароль не указан");

		return new ValidationResult(true, null);
	}
}
