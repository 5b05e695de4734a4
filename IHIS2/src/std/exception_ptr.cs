/*
 * Declares an 8-byte sequential native structure whose copy and destroy steps are forwarded to the
 * Module1 exception-pointer helpers.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace std
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct exception_ptr
	{
		[SpecialName]
		public unsafe static void CopyFrom(exception_ptr* destination, exception_ptr* source)
		{
			Module1.__ExceptionPtrCopy(destination, source);
		}
		[SpecialName]
		public unsafe static void Destroy(exception_ptr* block)
		{
			Module1.__ExceptionPtrDestroy(block);
		}
	}
}
