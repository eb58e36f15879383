using System.Runtime.Serialization;

namespace TelreRex.Client.Controls;

/// <summary>
/// Stored state of a data grid column.
/// </summary>
[DataContract(Namespace = "")]
public class ColumnSetting
{
	/// <summary>
	/// Gets or sets the column identifier.
	/// </summary>
	[DataMember]
	public string Id { get; set; }

	/// <summary>
	/// Gets or sets whether the column is visible.
	/// </summary>
	[DataMember]
	public bool IsVisible { get; set; }

	/// <summary>
	/// Gets or sets the display index of the column.
	/// </summary>
	[DataMember]
	public int Index { get; set; }
}
