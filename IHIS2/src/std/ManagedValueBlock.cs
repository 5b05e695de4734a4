/*
 * Declares a 12-byte sequential native structure whose copy and destroy steps are forwarded to
 * Module1 helpers working on raw pointers.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace std
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct ManagedValueBlock
	{
		[SpecialName]
		public unsafe static void CopyFrom(ManagedValueBlock* destination, ManagedValueBlock* source)
		{
			Module1.CopyManagedValueBlock(destination, source);
		}

		[SpecialName]
		public unsafe static void Destroy(ManagedValueBlock* block)
		{
			Module1.DestroyManagedValueBlock(block);
		}
	}
}
