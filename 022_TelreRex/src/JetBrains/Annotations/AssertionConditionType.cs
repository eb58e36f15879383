namespace JetBrains.Annotations {
	/// <summary>
	/// Specifies the condition type.
	/// </summary>
	internal enum AssertionConditionType {
		/// <summary>
		/// Specifies that the marked argument is expected to be <see langword="true"/>.
		/// </summary>
		IS_TRUE,

		/// <summary>
		/// Specifies that the marked argument is expected to be <see langword="false"/>.
		/// </summary>
		IS_FALSE,

		/// <summary>
		/// Specifies that the marked argument is expected to be <see langword="null"/>.
		/// </summary>
		IS_NULL,

		/// <summary>
		/// Specifies that the marked argument is expected to be not <see langword="null"/>.
		/// </summary>
		IS_NOT_NULL,
	}
}
