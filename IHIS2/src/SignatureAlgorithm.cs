using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using std;
using msclr;


/// <summary>
/// Opaque 156-byte native block. Copy and destroy it through these helpers rather than by field
/// access.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 156)]
internal struct SignatureAlgorithm
{
	[SpecialName]
	public unsafe static void CopyFrom(SignatureAlgorithm* A_0, SignatureAlgorithm* A_1)
	{
		Module1.awo(A_0, A_1);
	}
	[SpecialName]
	public unsafe static void Destroy(SignatureAlgorithm* A_0)
	{
		Module1.awp(A_0);
	}
}
