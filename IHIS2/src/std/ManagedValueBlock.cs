using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using msclr;

namespace std
{
	/// <summary>
	/// Opaque 12-byte native block. Copy and destroy it through these helpers rather than by field
	/// access.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct ManagedValueBlock
	{
		[SpecialName]
		public unsafe static void CopyFrom(ManagedValueBlock* A_0, ManagedValueBlock* A_1)
		{
			Module1.azb(A_0, A_1);
		}

		[SpecialName]
		public unsafe static void Destroy(ManagedValueBlock* A_0)
		{
			Module1.baz(A_0);
		}
	}
}
