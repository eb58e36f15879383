/*
 * Base of the integration port validators: a derived class supplies the default port and the ports
 * already in use, and Check applies the shared range and conflict rules.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Configurator.SDK.Models.Servers;

public abstract class HttpPortChecker
{
	protected HttpPortChecker(int? currentValue, IReadOnlyList<int> usedValues)
	{
		_currentValue = currentValue;
		_usedValues = usedValues;
	}

	protected abstract int DefaultValue { get; }

	public bool Check(int? value, [NotNullWhen(false)]out string? error)
	{
		// An empty value or the unchanged current value always passes, even if it breaks the rules
		// below.
		if (!value.HasValue || value == _currentValue)
		{
			error = null;
			return true; 
		}

		// Outside 7010 to 7999, only 80 and the default are allowed; for example, 7009 fails here,
		// while 80 goes on to the conflict check.
		if (value < 7010 || value > 7999)
		{
			if (value != 80 && value != DefaultValue)
			{
				error = string.Format(Localization.IntegrationPortValueShouldBe_Template, DefaultValue);
				return false;
			}
		}

		if (_usedValues.Contains(value.Value))
		{
			error = Localization.IntegrationPortValueInUse;
			return false;
		}

		error = null;
		return true;
	}

	private readonly int? _currentValue;
	private readonly IReadOnlyList<int> _usedValues;
}
