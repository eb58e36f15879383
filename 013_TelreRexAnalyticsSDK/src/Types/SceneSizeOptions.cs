/*
 * Defines a byte-backed scene size choice, Small = 0, Medium = 1 and Origin = 2, each with a
 * Russian Description label; Small is the default.
 */
using TelreRex.Analytics.SDK;
using System.ComponentModel;
using TelreRex.Analytics.SDK.JsonConverters;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.Types
{
	public enum SceneSizeOptions : byte
	{
		[Description("Маленький")]
		Small = 0x00,
		[Description("Средний")]
		Medium = 0x01,
		[Description("Оригинальный")]
		Origin = 0x02
	};
}
