/*
 * Declares a 156-byte sequential native structure whose copy and destroy steps are forwarded to
 * Module1 helpers working on raw pointers.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 156)]
internal struct SignatureAlgorithm
{
	[SpecialName]
	public unsafe static void CopyFrom(SignatureAlgorithm* destination, SignatureAlgorithm* source)
	{
		Module1.CopySignatureAlgorithm(destination, source);
	}
	[SpecialName]
	public unsafe static void Destroy(SignatureAlgorithm* block)
	{
		Module1.DestroySignatureAlgorithm(block);
	}
}
