/*
 * Declares a 28-byte sequential native structure whose copying is handed to Module1.CopyHCIConfig.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct HCIConfig
{
    [SpecialName]
    public unsafe static void CopyFrom(HCIConfig* destination, HCIConfig* source)
    {
        Module1.CopyHCIConfig(destination, source);
    }
}
