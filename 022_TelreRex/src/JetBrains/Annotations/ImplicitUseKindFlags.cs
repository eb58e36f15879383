using System;

namespace JetBrains.Annotations {
	/// <summary>Specifies the kind of the use.</summary>
	[Flags]
	internal enum ImplicitUseKindFlags {
		/// <summary>The default use kind. It's the same as <see cref="Access" /> | <see cref="Assign" /> | <see cref="InstantiatedWithFixedConstructorSignature" />.</summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

		/// <summary>Identifier is accessed or invoked by an external code from the type usage context.</summary>
		Access = 0x0001,

		/// <summary>Identifier is assigned by an external code from the type usage context.</summary>
		Assign = 0x0002,

		/// <summary>
		/// Type is instantiated implicitly by an external code using fixed constructor signature(i.e. DI).
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 0x0004,

		/// <summary>Type is instantiated implicitly by an external code.</summary>
		InstantiatedNoFixedConstructorSignature = 0x0008,
	}
}
