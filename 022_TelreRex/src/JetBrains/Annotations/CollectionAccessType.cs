using System;

namespace JetBrains.Annotations {
	/// <summary>
	/// Specifies the details on how the method interacts with its callee
	/// if the latter is a collection (or otherwise resembles a collection).
	/// </summary>
	[Flags]
	internal enum CollectionAccessType {
		/// <summary>
		/// Specifies that the method doesn't make use of the collection or resembling object.
		/// </summary>
		None = 0,

		/// <summary>
		/// Specifies that the method in some way reads from the collection or resembling object,
		/// or uses it to produce some other output.
		/// </summary>
		Read = 1 << 0,

		/// <summary>
		/// Specifies that the method in some way updates the content of the collection or resembling object.
		/// </summary>
		ModifyExistingContent = 1 << 1,

		/// <summary>
		/// Specifies that the method updates the content of the collection or resembling object,
		/// including adding new items.
		/// </summary>
		UpdatedContent = ModifyExistingContent | 1 << 2,
	}
}
