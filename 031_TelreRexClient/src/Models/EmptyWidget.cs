/*
 * Contentless widget tied to EmptyWidgetDescriptor.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
	[DataContract(Namespace = "", Name = "EmptyWidget")]
	public class EmptyWidget : Widget
	{
		public override WidgetDescriptor Descriptor => _descriptor;

		private WidgetDescriptor _descriptor = new EmptyWidgetDescriptor();

		/// <summary>
		/// Data contract deserialization skips field initializers, so this restores the descriptor.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			_descriptor = new EmptyWidgetDescriptor();
		}
	}
}
