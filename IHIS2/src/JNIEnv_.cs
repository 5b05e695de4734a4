using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// The JNI environment. It begins with the pointer to the JNI function table, whose entries are
/// pointer-sized and called with the environment as their first argument.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential)]
internal struct JNIEnv_
{
	public unsafe void** functions;
}

/// <summary>
/// Opaque JNI object reference.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct _jobject
{
}

/// <summary>
/// Opaque JNI string reference.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct _jstring
{
}
