/*
 * Tests Module1 methods that work on raw native memory. Each test lays out a block on the stack
 * byte by byte, calls the method, then reads the effect back through IHIS2.dll exports or by
 * copying bytes out. The JNI test builds its own function table whose slots point at managed
 * delegates.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KzzOLCOMlib;
using Xunit;

namespace IHIS2.Tests
{
	/// <summary>
	/// Module1's card profile, JNI call, native blocks and unload cleanup, through the stand-in of
	/// IHIS2.dll's native half.
	/// </summary>
	public unsafe class NativeTests
	{
		/// <summary>
		/// These exports read back native state: the profile SelectApplication chose, and the reply
		/// GetData holds for a handle.
		/// </summary>
		[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int SelectedApplication();

		[DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern int GetData(int handle, StringBuilder xmlData, ref int size);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate IntPtr GetStringChars(IntPtr env, IntPtr jstring, IntPtr isCopy);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ReleaseStringChars(IntPtr env, IntPtr jstring, IntPtr chars);

		[Fact]
		public void SelectApplicationChoosesByTheCardsBytes()
		{
			SmartCard card = default;
			byte* bytes = (byte*)&card;
			// An all-zero card gives profile 1, setting byte 480 gives 0, and setting byte 501 as
			// well gives 2.
			Module1.SelectApplication(&card);
			Assert.Equal(1, SelectedApplication());
			bytes[480] = 1;
			Module1.SelectApplication(&card);
			Assert.Equal(0, SelectedApplication());
			bytes[501] = 1;
			Module1.SelectApplication(&card);
			Assert.Equal(2, SelectedApplication());
		}

		[Fact]
		public void WriteBcdFieldsPacksTheFieldsIntoTheCardsBuffer()
		{
			SmartCard card = default;
			byte* bytes = (byte*)&card;
			// Filling the target with 0xEE shows which bytes WriteBcdFields leaves alone.
			byte* target = stackalloc byte[16];
			for (int i = 0; i < 16; i++)
				target[i] = 0xEE;
			*(nint*)(bytes + 488) = (nint)target;
			// Each field's ASCII digits go at 296 + 9 × field index. The expected bytes show two
			// digits per byte: 345 is padded right to 0x34 0x50, 9 is padded left to 0x09, and the
			// first two target bytes stay untouched.
			string[] fields = { "12", "345", "6789", "12345678", "9" };
			for (int f = 0; f < fields.Length; f++)
				for (int i = 0; i < fields[f].Length; i++)
					bytes[296 + 9 * f + i] = (byte)fields[f][i];
			bytes[744] = 0xA5;

			Assert.Equal(0u, Module1.WriteBcdFields(&card));
			Assert.Equal(new byte[] { 0xEE, 0xEE, 0x12, 0x34, 0x50, 0x67, 0x89, 0, 0, 0, 0, 0x12, 0x34, 0x56, 0x78, 0x09 }, Bytes(target, 16));
			Assert.Equal(0xA5, Module1.GetFlagByte(&card));
			Assert.False(Module1.SupportsFirstOption(&card));
		}

		[Fact]
		public void JniSetDataPassesTheRequestToGetData()
		{
			int handle = int.Parse(KzzTests.LoginAndGetHandle(new KZZ()));
			int released = 0;
			GetStringChars getChars = (env, jstring, isCopy) => Marshal.StringToHGlobalUni("<Zahteva>ping</Zahteva>");
			ReleaseStringChars releaseChars = (env, jstring, chars) => { released++; Marshal.FreeHGlobal(chars); };
			// 167 entries make indices 165 and 166 valid; these are the JNI table slots of
			// GetStringChars and ReleaseStringChars. Only those two are filled.
			IntPtr* table = stackalloc IntPtr[167];
			table[165] = Marshal.GetFunctionPointerForDelegate(getChars);
			table[166] = Marshal.GetFunctionPointerForDelegate(releaseChars);
			JNIEnv_ jni = new JNIEnv_ { functions = (void**)table };

			// A valid handle gives 0 and stores the Java string as the session's request. Handle
			// -7 gives a nonzero result, and the chars are released after both calls.
			Assert.Equal(0, Module1.Java_si_velvilio_ihis2_IHIS2Jni_jniSetData(&jni, null, handle, null));
			StringBuilder reply = new StringBuilder(256);
			int size = reply.Capacity;
			GetData(handle, reply, ref size);
			Assert.Equal("<GetData><Handle>" + handle + "</Handle><Request>&lt;Zahteva&gt;ping&lt;/Zahteva&gt;</Request></GetData>", reply.ToString());
			Assert.NotEqual(0, Module1.Java_si_velvilio_ihis2_IHIS2Jni_jniSetData(&jni, null, -7, null));
			Assert.Equal(2, released);
			// Keeps the delegates from being collected while native code may still call through
			// their function pointers.
			GC.KeepAlive(getChars);
			GC.KeepAlive(releaseChars);
		}

		private static byte[] Bytes(byte* block, int size)
		{
			byte[] bytes = new byte[size];
			Marshal.Copy((IntPtr)block, bytes, 0, size);
			return bytes;
		}

		private static void AssertCopiesAndDestroys(int size, Action<IntPtr, IntPtr> copy, Action<IntPtr> destroy)
		{
			// The source holds 1 to size, and one guard byte 0xEE follows the destination. So the
			// copy must write exactly size bytes, and destroy must zero them without touching the
			// guard.
			byte* from = stackalloc byte[size];
			byte* to = stackalloc byte[size + 1];
			for (int i = 0; i < size; i++)
				from[i] = (byte)(i + 1);
			to[size] = 0xEE;
			copy((IntPtr)to, (IntPtr)from);
			Assert.Equal(Bytes(from, size), Bytes(to, size));
			if (destroy != null)
			{
				destroy((IntPtr)to);
				Assert.All(Bytes(to, size), value => Assert.Equal(0, value));
			}
			Assert.Equal(0xEE, to[size]);
		}

		[Fact]
		public void NativeBlocksCopyAndDestroy()
		{
			// HCIConfig has no Destroy, so only its copy is checked.
			AssertCopiesAndDestroys(28, (to, from) => HCIConfig.CopyFrom((HCIConfig*)to, (HCIConfig*)from), null);
			AssertCopiesAndDestroys(156, (to, from) => SignatureAlgorithm.CopyFrom((SignatureAlgorithm*)to, (SignatureAlgorithm*)from), block => SignatureAlgorithm.Destroy((SignatureAlgorithm*)block));
			AssertCopiesAndDestroys(12, (to, from) => std.ManagedValueBlock.CopyFrom((std.ManagedValueBlock*)to, (std.ManagedValueBlock*)from), block => std.ManagedValueBlock.Destroy((std.ManagedValueBlock*)block));
			AssertCopiesAndDestroys(8, (to, from) => std.exception_ptr.CopyFrom((std.exception_ptr*)to, (std.exception_ptr*)from), block => std.exception_ptr.Destroy((std.exception_ptr*)block));
		}

		[Fact]
		public void MarshalContextFreesItsStringsOnceWhenDisposedTwice()
		{
			char* text;
			msclr.interop.marshal_context context = new msclr.interop.marshal_context();
			// The marshaler writes a pointer to a native copy of the string. Disposing twice must
			// not free it twice.
			context._clean_up_list.AddLast(new msclr.interop.UnicodeStringMarshaler(&text, "text"));
			Assert.Equal("text", new string(text));
			context.Dispose();
			context.Dispose();
		}

		[Fact]
		public void TheRegisteredCleanupReleasesTheReplyBuffer()
		{
			int size;
			fixed (char* reply = "reply")
			{
				Module1.SetGlobalData(reply, &size);
			}
			Assert.True(Module1.GlobalXmlData != null);
			// Calling the handlers registered for module unload frees the global reply buffer.
			// This must not run alongside the Module1Tests buffer test, which the assembly's
			// disabled parallelization ensures.
			foreach (EventHandler handler in global::CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer)
				handler(null, EventArgs.Empty);
			Assert.True(Module1.GlobalXmlData == null);
		}
	}
}
