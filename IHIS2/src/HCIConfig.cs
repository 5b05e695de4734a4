using System.Runtime.InteropServices;
using std;
using msclr;
using System.Runtime.CompilerServices;

/// <summary>
/// Opaque 28-byte native block. Only a copy helper is declared here.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct HCIConfig
{
    [SpecialName]
    public unsafe static void CopyFrom(HCIConfig* A_0, HCIConfig* A_1)
    {
        Module1.bny(A_0, A_1);
    }
}
