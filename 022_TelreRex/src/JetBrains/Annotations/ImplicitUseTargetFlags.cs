using System;

namespace JetBrains.Annotations {
	/// <summary>Specifies what is marked implicitly in the case of implicit use.</summary>
	[Flags]
	internal enum ImplicitUseTargetFlags {
		/// <summary>Specifies the default value, which is the same as <see cref="Itself" />.</summary>
		Default = Itself,

		/// <summary>Makes an implicit use of the attributed members.</summary>
		Itself = 1,

		/// <summary>Makes an implicit use of the members of the attributed type.</summary>
		Members = 2,

		/// <summary>
		/// Makes an implicit use of the attributed entity and all its members.
		/// </summary>
		WithMembers = Itself | Members,
	}
}
