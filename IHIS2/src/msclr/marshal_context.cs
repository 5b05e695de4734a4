/*
 * Provides disposable holders for unmanaged memory used when passing data to native code.
 * marshal_context keeps a list of objects and disposes the IDisposable ones when it is disposed.
 * UnicodeStringMarshaler copies a managed string into global memory, writes the native pointer
 * through its constructor argument, and frees that memory on Dispose. NativeBufferHolder releases
 * its buffer through Module1.DeleteNativeBuffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using msclr.interop;

namespace msclr
{
	namespace interop
	{
		class context_node_base
		{
			/// <summary>
			/// NoContextNode declares its own static field with the same name, which hides this one
			/// rather than overriding it, so the value read depends on the type named in the
			/// access.
			/// </summary>
			public static bool _Needs_Context = true;
		}

		class marshal_context : IDisposable
		{
			internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

			/// <summary>
			/// Disposes entries in list order, then empties the list, so a second Dispose frees
			/// nothing twice. Entries that are not IDisposable are skipped.
			/// </summary>
			void _Cleanup()
			{
				foreach (object _Ptr in _clean_up_list)
				{
					IDisposable _Object = _Ptr as IDisposable;

					if (_Object != null)
						_Object.Dispose();
				}
				_clean_up_list.Clear();
			}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this._Cleanup();
			}
		}
			public void Dispose()
			{
				this.Dispose(true);
				// Finalization is suppressed after cleanup, so the list entries are not handled a
				// second time by the finalizer.
				GC.SuppressFinalize(this);
			}

			public class ReservedContext
			{
			}
		}

		class NativeBufferHolder : context_node_base, IDisposable
		{
			/// <summary>
			/// Native buffer released through Module1.DeleteNativeBuffer on either dispose path.
			/// </summary>
			unsafe sbyte* _ptr;

			unsafe void _RealDispose()
			{
				Module1.DeleteNativeBuffer(this._ptr);
			}

			unsafe void _LowAllocationDispose()
			{
				Module1.DeleteNativeBuffer(this._ptr);
			}

			[HandleProcessCorruptedStateExceptions]
			protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				if (disposing)
				{
					Module1.DeleteNativeBuffer(this._ptr);
				}
				else
				{
					this._LowAllocationDispose();
				}
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		class UnicodeStringMarshaler : context_node_base, IDisposable
		{
			IntPtr _ip;

			/// <summary>
			/// StringToHGlobalUni allocates a null-terminated UTF-16 copy, and the caller's pointer
			/// is set to that memory. A null string gives IntPtr.Zero, which later makes disposal
			/// skip freeing.
			/// </summary>
			public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
			{
				_ip = Marshal.StringToHGlobalUni(_from_object);
				*_to_object = (char*)_ip;
			}
			
			void _RealDispose()
			{
				this._LowAllocationDispose();
			}
			
			void _LowAllocationDispose()
			{
				if (_ip !=  IntPtr.Zero)
					Marshal.FreeHGlobal(_ip);
			}
			
			[HandleProcessCorruptedStateExceptions]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				// Both branches make the same call, so a finalizer-driven call and an explicit
				// Dispose free the memory the same way.
				if (disposing)
				{
					this._LowAllocationDispose();
				}
				else
				{
					this._LowAllocationDispose();
				}
			}
		
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		class NoContextNode: context_node_base
		{
			public static bool _Needs_Context = false;
		}
	}
}
