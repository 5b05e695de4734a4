using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// Opaque 752-byte native block of the card in the reader. Module1 reads its fields by offset: the
/// BCD source fields from 296, the selection bytes at 480 and 501, the pointer to the BCD target at
/// 488 and the flag bytes at 744 and 745.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 752)]
internal struct SmartCard
{
}
