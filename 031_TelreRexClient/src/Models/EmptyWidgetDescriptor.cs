/*
 * Describes the empty widget under a star icon; WidgetType names EmptyWidget, and CreateWidget
 * returns a new one on each call.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
	public class EmptyWidgetDescriptor : WidgetDescriptor
	{
		public override Type WidgetType { get; } = typeof(EmptyWidget);

		public override string IconName { get; } = "Material.Star";

		public EmptyWidgetDescriptor()
			: base("Пустой", "Пустой виджет", "empty")
		{
		}

		public override Widget CreateWidget()
		{
			return new EmptyWidget();
		}
	}
}
