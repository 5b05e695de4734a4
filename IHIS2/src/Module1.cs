/*
 * Connects native smart-card and XML code to managed helpers. It declares entry points in
 * IHIS2.dll, SChannel and msvcrt, then wraps them with routines that read fields at fixed offsets
 * of a SmartCard block, keep one process-wide reply buffer and serve two JNI entry points.
 * SetGlobalData copies a native reply string into GlobalXmlData and frees the previous buffer
 * first. ExitCleanupIHIS passes null to release that buffer, and the static constructor makes this
 * happen through DestroyLoad when the module unloads. Separate helpers canonicalize and hash XML,
 * search certificate collections, maintain semicolon-separated lists, validate an ATR byte
 * sequence and reshape request XML into a template document.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;

internal partial class Module1
{
	[DllImport("SChannel.dll", EntryPoint = "SslEmptyCache")]
	public unsafe static extern bool SslEmptyCache(sbyte* pszTargetName, int dwFlags);

	/// <summary>
	/// Called from SelectApplication only when the byte at offset 480 is set and the byte at 501 is
	/// non-zero; the int it returns is discarded there.
	/// </summary>
	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SelectCompatibilityApplication(SmartCard* card);

	/// <summary>
	/// Takes a destination base, a byte offset and count into it, and a source pointer; within this
	/// class WriteBcdFields is its caller, and the byte-typed offset and count limit each value to
	/// 255.
	/// </summary>
	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void WriteByteToBCD(byte* destination, byte offset, byte count, byte* source);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SelectIASApplication(SmartCard* card);

	/// <summary>
	/// SetGlobalData passes twice the character count here and later hands the returned pointer to
	/// FreeBuffer.
	/// </summary>
	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* AllocateBuffer(uint size);

	/// <summary>
	/// The C runtime's bounded wide-string copy; the second argument is the destination capacity in
	/// characters, and a non-zero return signals failure, which SetGlobalData does not inspect.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcscpy_s", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int wcscpy_s(char* destination, uint destinationSize, char* source);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void FreeBuffer(void* buffer);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint getLPTSTRSize(char* text);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint getLPTSTRLength(char* text);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void CopyHCIConfig(HCIConfig* destination, HCIConfig* source);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void CopySignatureAlgorithm(SignatureAlgorithm* destination, SignatureAlgorithm* source);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroySignatureAlgorithm(SignatureAlgorithm* block);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void CopyManagedValueBlock(std.ManagedValueBlock* destination, std.ManagedValueBlock* source);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyManagedValueBlock(std.ManagedValueBlock* block);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy(void* destination, void* source);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrDestroy(void* block);

	[DllImport("IHIS2.dll", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteNativeBuffer(void* buffer);

	/// <summary>
	/// CharSet.Unicode matches the UTF-16 char buffers; the JNI wrapper seeds size with 0 and does
	/// not read it afterwards.
	/// </summary>
	[DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe int GetData(int handle, char* xmlData, int* size);

	/// <summary>
	/// The reply buffer that SetGlobalData owns.
	/// </summary>
	internal unsafe static char* GlobalXmlData;

	/// <summary>
	/// The module's native block, destroyed through DestroyLoad at domain unload or process exit.
	/// </summary>
	internal static IHIS2_load load;

	/// <summary>
	/// Registers a handler with the module uninitializer, so cleanup runs without any explicit call
	/// from outside.
	/// </summary>
	static Module1()
	{
		CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(delegate
		{
			unsafe
			{
				// fixed takes a stable address of the static load block to pass as a pointer;
				// DestroyLoad ignores it and only frees GlobalXmlData.
				fixed (IHIS2_load* block = &load)
				{
					DestroyLoad(block);
				}
			}
		});
	}

	/// <summary>
	/// Overwrites all three shared AppSettings fields, so only the most recent error survives;
	/// loadIHIS2Config passes the exception message as the code.
	/// </summary>
	internal static void setErrorCode(string code, string function, string inFunction)
	{
		AppSettings.currentErrorCode = code;
		AppSettings.currentErrorFunction = function;
		AppSettings.currentErrorInFunction = inFunction;
	}

	/// <summary>
	/// Builds a managed copy of the characters up to the first null terminator.
	/// </summary>
	internal unsafe static string toString(char* xml)
	{
		return new string(xml);
	}

	/// <summary>
	/// Re-encodes the canonical text with the caller's encoding, so the bytes equal the transform's
	/// UTF-8 output only when UTF-8 is passed.
	/// </summary>
	internal static byte[] CanonicalizeXML(string xmlToProcess, System.Security.Cryptography.Xml.Transform canonicalizationMethod, System.Text.Encoding encoding)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver stops LoadXml from fetching DTDs or external entities.
		xmlDocument.XmlResolver = null;
		// Canonical forms keep significant whitespace; dropping it here would change any digest
		// computed from the result.
		xmlDocument.PreserveWhitespace = true;
		// Malformed input throws XmlException, which nothing in this method catches.
		xmlDocument.LoadXml(xmlToProcess);
		canonicalizationMethod.LoadInput(xmlDocument);
		// The transform writes the canonical form as UTF-8.
		System.IO.Stream output = (System.IO.Stream)canonicalizationMethod.GetOutput(typeof(System.IO.Stream));
		return encoding.GetBytes(new System.IO.StreamReader(output, System.Text.Encoding.UTF8).ReadToEnd());
	}

	/// <summary>
	/// Passing null makes SetGlobalData free the current buffer and clear the pointer; the size of
	/// 0 it writes back is discarded.
	/// </summary>
	internal unsafe static void ExitCleanupIHIS()
	{
		int size;
		SetGlobalData(null, &size);
	}

	/// <summary>
	/// Passes the request held by the Java string, with the handle and a size of 0, to the native
	/// GetData. The characters come from the JNI table's GetStringChars (165) and go back through
	/// ReleaseStringChars (166).
	/// </summary>
	internal unsafe static int Java_si_velvilio_ihis2_IHIS2Jni_jniGetData(JNIEnv_* _env, _jobject* _self, int _handle, _jstring* _xmlData)
	{
		// The third argument is the isCopy out pointer, passed as null, so whether the characters
		// were copied is not reported.
		char* chars = ((delegate* unmanaged[Cdecl]<JNIEnv_*, _jstring*, byte*, char*>)_env->functions[165])(_env, _xmlData, null);
		int size = 0;
		int result = GetData(_handle, chars, &size);
		((delegate* unmanaged[Cdecl]<JNIEnv_*, _jstring*, char*, void>)_env->functions[166])(_env, _xmlData, chars);
		// The characters are already released at this point, so only the status from native
		// GetData is returned.
		return result;
	}

	/// <summary>
	/// Returns one fixed status code for every card; no field of e is read.
	/// </summary>
	internal unsafe static uint GetUnsupportedResult(SmartCard* e)
	{
		return 184549377u;
	}

	/// <summary>
	/// Writes five source fields, which start 9 bytes apart at 296, 305, 314, 323 and 332, into a
	/// buffer with destination offset and count pairs 0/2, 2/3, 5/5, 10/16 and 26/2. Each offset
	/// equals the previous offset plus its count, so the fields pack contiguously into 28
	/// positions. Always returns 0.
	/// </summary>
	internal unsafe static uint WriteBcdFields(SmartCard* e)
	{
		// The pointer stored at offset 488 is dereferenced first, so the + 2 skips two bytes of
		// the pointed-to buffer, not of the card block.
		byte* num = (byte*)(*(nint*)((nint)e + 488)) + 2;
		WriteByteToBCD(num, 0, 2, (byte*)((nint)e + 296));
		WriteByteToBCD(num, 2, 3, (byte*)((nint)e + 305));
		WriteByteToBCD(num, 5, 5, (byte*)((nint)e + 314));
		WriteByteToBCD(num, 10, 16, (byte*)((nint)e + 323));
		WriteByteToBCD(num, 26, 2, (byte*)((nint)e + 332));
		return 0u;
	}

	/// <summary>
	/// This predicate and the two that follow ignore the card and return false; U1 marshals the
	/// bool as a single byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SupportsFirstOption(SmartCard* e)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SupportsSecondOption(SmartCard* e)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SupportsThirdOption(SmartCard* e)
	{
		return false;
	}

	/// <summary>
	/// Returns the raw byte at offset 744; GetSecondFlagByte reads the next byte, at 745.
	/// </summary>
	internal unsafe static byte GetFlagByte(SmartCard* e)
	{
		return *(byte*)((nint)e + 744);
	}

	internal unsafe static byte GetSecondFlagByte(SmartCard* e)
	{
		return *(byte*)((nint)e + 745);
	}

	internal unsafe static void SelectApplication(SmartCard* e)
	{
		// When the byte at offset 480 is zero, the IAS application is chosen. Otherwise the
		// compatibility application is selected only if the byte at 501 is non-zero, and neither
		// is selected when 480 is set and 501 is zero.
		if (*(byte*)((nint)e + 480) == 0)
		{
			SelectIASApplication(e);
		}
		else if (*(byte*)((nint)e + 501) != 0)
		{
			SelectCompatibilityApplication(e);
		}
	}

	/// <summary>
	/// Uses case-sensitive ordinal equality, so names like "sha256" or "SHA-256" fall through to
	/// the ArgumentException, and so does a null name.
	/// </summary>
	internal static System.Security.Cryptography.HashAlgorithm GetHashAlgorithmFromName(string hashAlgorithm)
	{
		if (hashAlgorithm == "SHA1")
		{
			return new System.Security.Cryptography.SHA1Managed();
		}
		if (hashAlgorithm == "SHA256")
		{
			return new System.Security.Cryptography.SHA256Managed();
		}
		if (hashAlgorithm == "SHA384")
		{
			return new System.Security.Cryptography.SHA384Managed();
		}
		if (hashAlgorithm == "SHA512")
		{
			return new System.Security.Cryptography.SHA512Managed();
		}
		throw new System.ArgumentException("Unsupported hash algorithm: " + hashAlgorithm);
	}

	/// <summary>
	/// Pass-through with the same result and exceptions as CanonicalizeXML.
	/// </summary>
	internal static byte[] CanonicalizeData(string xmlToProcess, System.Security.Cryptography.Xml.Transform canonicalizationMethod, System.Text.Encoding encoding)
	{
		return CanonicalizeXML(xmlToProcess, canonicalizationMethod, encoding);
	}

	/// <summary>
	/// Canonicalizes first and hashes the encoded bytes, so the digest depends on the encoding: the
	/// same document hashed after UTF-8 and after UTF-16 encoding gives different digests.
	/// </summary>
	internal static byte[] CanonicalizeAndHashData(string xmlToProcess, System.Security.Cryptography.Xml.Transform canonicalizationMethod, string hashAlgorithmName, System.Text.Encoding encoding)
	{
		return HashDataManaged(CanonicalizeXML(xmlToProcess, canonicalizationMethod, encoding), hashAlgorithmName);
	}

	/// <summary>
	/// An unknown name throws from GetHashAlgorithmFromName before any hashing starts; the stream
	/// only wraps the array.
	/// </summary>
	internal static byte[] HashDataManaged(byte[] inputToHash, string hashAlgorithmName)
	{
		System.IO.MemoryStream inputStream = new System.IO.MemoryStream(inputToHash);
		System.Security.Cryptography.HashAlgorithm hashAlgorithmFromName = GetHashAlgorithmFromName(hashAlgorithmName);
		return hashAlgorithmFromName.ComputeHash(inputStream);
	}

	/// <summary>
	/// Returns the index of the last matching certificate, or -1, and writes the match count
	/// through numberOfMatches. A name with exactly two semicolons, such as "Server;Root CA;0A1B",
	/// is split into subject, issuer simple name and serial number. Any other form, for example
	/// "A;B", is compared whole against the subject simple name.
	/// </summary>
	internal unsafe static int FindCertificateInCollection(System.Security.Cryptography.X509Certificates.X509Certificate2Collection collectionToSearch, string certificateSearchName, int* numberOfMatches)
	{
		// These two early returns leave *numberOfMatches unwritten.
		if (collectionToSearch == null)
		{
			return -1;
		}
		if (string.IsNullOrEmpty(certificateSearchName))
		{
			return -1;
		}
		string[] parts = certificateSearchName.Split(new string[1] { ";" }, StringSplitOptions.None);
		string issuer = null;
		string serialNumber = null;
		string subject;
		if (parts.Length == 3)
		{
			subject = parts[0];
			issuer = parts[1];
			serialNumber = parts[2];
		}
		else
		{
			subject = certificateSearchName;
		}
		int result = -1;
		*numberOfMatches = 0;
		for (int i = 0; i < collectionToSearch.Count; i++)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = collectionToSearch[i];
			// All comparisons are exact and case-sensitive, and SerialNumber yields upper-case
			// hex, so a serial given in lower case never matches.
			if (certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, forIssuer: false) == subject && (issuer == null || certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, forIssuer: true) == issuer) && (serialNumber == null || certificate.SerialNumber == serialNumber))
			{
				(*numberOfMatches)++;
				// Later matches overwrite earlier ones: matches at indexes 1 and 4 return 4 with a
				// count of 2.
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Allocates a new len-byte array and stores it through dataOut before copying len bytes into
	/// it; a len of 0 gives an empty array, and a negative len throws from new byte[].
	/// </summary>
	internal unsafe static void byteToNETByte(byte* data, byte[]* dataOut, int len)
	{
		nint ptr = new System.IntPtr(data);
		byte[] array = new byte[len];
		*dataOut = array;
		System.Runtime.InteropServices.Marshal.Copy(ptr, array, 0, len);
	}

	internal static string getCurrentDateAndTime()
	{
		// The result is wrapped in double quotes, ready for direct insertion as an attribute
		// value. DateTime.Now is read once, so all the fields come from the same moment.
		System.DateTime now = System.DateTime.Now;
		string text = "\"";
		// The year is not padded, so only month, day and time fields get a leading zero: month 3
		// becomes 03 and second 9 becomes 09.
		text += System.Convert.ToString(now.Year);
		text += "-";
		text += System.Convert.ToString(now.Month).PadLeft(2, '0');
		text += "-";
		text += System.Convert.ToString(now.Day).PadLeft(2, '0');
		text += "T";
		text += System.Convert.ToString(now.Hour).PadLeft(2, '0');
		text += ":";
		text += System.Convert.ToString(now.Minute).PadLeft(2, '0');
		text += ":";
		text += System.Convert.ToString(now.Second).PadLeft(2, '0');
		return text + "\"";
	}

	/// <summary>
	/// Compares case-insensitively after trimming both strings, but entries are not trimmed
	/// individually, so in "a; b" the entry " b" does not equal "b". With containsToMatch the test
	/// is whether the item contains an entry, so the list "card" matches the item "smartcard". In
	/// that mode an empty entry, as produced by ";;", is contained in every item and always
	/// matches.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isItemInList(string stringList, string item, [MarshalAs(UnmanagedType.U1)] bool containsToMatch)
	{
		item = item.ToLower().Trim();
		stringList = stringList.ToLower().Trim();
		// An empty or whitespace-only list matches nothing.
		if (stringList != "")
		{
			string[] array = stringList.Split(';');
			for (int i = 0; i < array.Length; i++)
			{
				if (containsToMatch)
				{
					if (item.Contains(array[i]))
					{
						return true;
					}
				}
				else if (item.Equals(array[i]))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Adds a ';' separator only when the list is non-empty; a case-insensitive duplicate returns
	/// the list unchanged, so adding "B" to "a;b" gives "a;b".
	/// </summary>
	internal static string addItemToList(string stringList, string item)
	{
		item = item.Trim();
		if (isItemInList(stringList, item, containsToMatch: false))
		{
			return stringList;
		}
		stringList += ((!string.IsNullOrEmpty(stringList)) ? ";" : "");
		return stringList + item;
	}

	/// <summary>
	/// Rebuilds the list from the entries that are non-blank and differ from the item, ignoring
	/// case and surrounding spaces; removing "B" from "a;b;;c" gives "a;c", so empty entries are
	/// dropped as a side effect.
	/// </summary>
	internal static string removeItemFromList(string stringList, string item)
	{
		item = item.Trim();
		if (!isItemInList(stringList, item, containsToMatch: false))
		{
			return stringList;
		}
		string[] array = stringList.Split(';');
		string lowerItem = item.ToLower();
		return string.Join(";", System.Array.FindAll(array, entry => entry.Trim().Length > 0 && entry.Trim().ToLower() != lowerItem));
	}

	/// <summary>
	/// The block pointer is not used; the only work is releasing GlobalXmlData through
	/// ExitCleanupIHIS.
	/// </summary>
	internal unsafe static void DestroyLoad(IHIS2_load* e)
	{
		ExitCleanupIHIS();
	}

	/// <summary>
	/// Accepts major version 5 with minor at least 1, or any major version of 6 and above: 5.0
	/// fails, while 5.1 and 6.0 pass.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCorrectOSVersion()
	{
		if (System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor >= 1)
		{
			return true;
		}
		return System.Environment.OSVersion.Version.Major >= 6;
	}

	/// <summary>
	/// Returns 0 for every handle value.
	/// </summary>
	internal static uint checkGlobalIHISHandle(int handle)
	{
		return 0u;
	}

	/// <summary>
	/// On IOException or XmlException, records the message through setErrorCode and returns a
	/// distinct status code for each, leaving *configDoc untouched. A missing file takes the
	/// IOException path, and other exceptions such as UnauthorizedAccessException propagate.
	/// </summary>
	internal unsafe static uint loadIHIS2Config(string path, XmlDocument* configDoc)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		try
		{
			xmlDocument.Load(path + "\\IHIS2config.xml");
		}
		catch (System.IO.IOException ex)
		{
			setErrorCode(ex.Message, "Exception", "loadIHIS2Config");
			return 184549379u;
		}
		catch (XmlException ex2)
		{
			setErrorCode(ex2.Message, "Exception", "loadIHIS2Config");
			return 184549401u;
		}
		*configDoc = xmlDocument;
		return 0u;
	}

	/// <summary>
	/// Frees the previous buffer before anything else, so any pointer a caller kept from an earlier
	/// call becomes invalid.
	/// </summary>
	internal unsafe static void SetGlobalData(char* xml, int* size)
	{
		if (GlobalXmlData != null)
		{
			FreeBuffer(GlobalXmlData);
		}
		if (xml == null)
		{
			GlobalXmlData = null;
			*size = 0;
			return;
		}
		uint lPTSTRLength = getLPTSTRLength(xml);
		// Requests two bytes per UTF-16 character, so 10 characters request 20 bytes; lengths
		// above int.MaxValue saturate to uint.MaxValue instead of wrapping.
		uint num = ((lPTSTRLength <= 2147483647u) ? (lPTSTRLength * 2) : uint.MaxValue);
		GlobalXmlData = (char*)AllocateBuffer(num);
		wcscpy_s(GlobalXmlData, getLPTSTRLength(xml), xml);
		*size = (int)getLPTSTRSize(GlobalXmlData);
	}

	/// <summary>
	/// Forwards unchanged to jniGetData, so both JNI entry points pass the request to native
	/// GetData in the same way.
	/// </summary>
	internal unsafe static int Java_si_velvilio_ihis2_IHIS2Jni_jniSetData(JNIEnv_* _env, _jobject* _self, int _handle, _jstring* _xmlData)
	{
		return Java_si_velvilio_ihis2_IHIS2Jni_jniGetData(_env, _self, _handle, _xmlData);
	}

	/// <summary>
	/// Collapses eight specific codes onto one code and passes every other value through unchanged;
	/// 184550150 falls in the gap and is not mapped.
	/// </summary>
	internal static int PINManagerErrorMapping(int returnID)
	{
		return returnID switch
		{
			184550144 => 184549457, 
			184550145 => 184549457, 
			184550146 => 184549457, 
			184550147 => 184549457, 
			184550148 => 184549457, 
			184550149 => 184549457, 
			184550151 => 184549457, 
			184550152 => 184549457, 
			_ => returnID, 
		};
	}

	/// <summary>
	/// Validates an ISO/IEC 7816-3 answer-to-reset of dataLen bytes and on success stores one byte
	/// from its historical bytes; every rejection returns the same status code.
	/// </summary>
	internal unsafe static uint checkATRVerOS(byte* ATRdata, uint dataLen, byte* VersionByte)
	{
		uint checkByteCount = 0u;
		byte initialByte = *ATRdata;
		// The initial TS byte must be 3B (direct convention) or 3F (inverse convention).
		if (initialByte != 0x3F && initialByte != 0x3B)
		{
			return 184549397u;
		}
		// In T0 the low nibble counts the historical bytes, and bits 0x10 to 0x80 announce TA1,
		// TB1, TC1 and TD1.
		byte formatByte = ATRdata[1];
		byte historicalByteCount = (byte)(formatByte & 0xF);
		uint offset = 2u;
		if ((formatByte & 0x10) != 0)
		{
			offset++;
		}
		if ((formatByte & 0x20) != 0)
		{
			offset++;
		}
		if ((formatByte & 0x40) != 0)
		{
			return 184549397u;
		}
		// With TD1 present, its low nibble must name protocol T=1, and a TCK byte is then
		// required: the XOR of every byte from T0 to the end, TCK included, must be 0.
		if ((formatByte & 0x80) != 0)
		{
			if ((ATRdata[offset] & 0xF) != 1)
			{
				return 184549397u;
			}
			byte checksum = 0;
			for (uint i = 1u; i < dataLen; i++)
			{
				checksum = (byte)(ATRdata[i] ^ checksum);
			}
			if (checksum != 0)
			{
				return 184549397u;
			}
			byte secondChecksum = 0;
			for (uint i = 1u; i < dataLen; i++)
			{
				secondChecksum = (byte)(ATRdata[i] ^ secondChecksum);
			}
			if (secondChecksum != 0)
			{
				return 184549397u;
			}
			// Counts the TCK byte in the final length check.
			checkByteCount = 1u;
			byte firstIndicator = ATRdata[offset++];
			if ((firstIndicator & 0x10) != 0)
			{
				offset++;
			}
			if ((firstIndicator & 0x20) != 0)
			{
				offset++;
			}
			if ((firstIndicator & 0x40) != 0)
			{
				return 184549397u;
			}
			// TD2 must also name T=1 and must announce TA3.
			if ((firstIndicator & 0x80) != 0)
			{
				if ((ATRdata[offset] & 0xF) != 1)
				{
					return 184549397u;
				}
				byte secondIndicator = ATRdata[offset++];
				if ((secondIndicator & 0x10) == 0)
				{
					return 184549397u;
				}
				// TA3 is accepted only in the range 32 to 254.
				byte interfaceByte = ATRdata[offset];
				if (interfaceByte < 32 || interfaceByte > 254)
				{
					return 184549397u;
				}
				offset++;
				if ((secondIndicator & 0x20) != 0)
				{
					offset++;
				}
				if ((secondIndicator & 0x40) != 0)
				{
					// TC3 bit 0 must be clear, which selects LRC error detection under T=1.
					if ((ATRdata[offset] & 1) != 0)
					{
						return 184549397u;
					}
					offset++;
				}
				if ((secondIndicator & 0x80) != 0)
				{
					// Each further TD byte may be followed by up to three interface bytes; the
					// loop skips them until it reaches a TD without bit 0x80.
					uint indicatorOffset = offset++;
					while (true)
					{
						byte indicator = ATRdata[indicatorOffset];
						if ((indicator & 0x10) != 0)
						{
							offset++;
						}
						if ((indicator & 0x20) != 0)
						{
							offset++;
						}
						if ((indicator & 0x40) != 0)
						{
							offset++;
						}
						if ((indicator & 0x80) == 0)
						{
							break;
						}
						indicatorOffset = offset++;
					}
				}
			}
		}
		// The total must match exactly: T0 of 0x05 with no interface bytes and no TCK needs a
		// dataLen of 7 (2 + 5 + 0).
		if (historicalByteCount + offset + checkByteCount != dataLen)
		{
			return 184549397u;
		}
		*VersionByte = ATRdata[offset + 4];
		return 0u;
	}

	internal static System.Xml.XmlTextReader getXmlFromString(string xml)
	{
		// The caller owns the reader; a null resolver keeps it from fetching external resources.
		System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new System.IO.StringReader(xml));
		reader.XmlResolver = null;
		return reader;
	}

	/// <summary>
	/// Removes the whole line containing the first occurrence of identifier, including its trailing
	/// newline, and returns the text unchanged when identifier is empty or absent. Replace removes
	/// every identical copy of that line, not only the first.
	/// </summary>
	internal static string removeXmlTemplateIdentifier(string xml, string identifier)
	{
		if (identifier.Length <= 0)
		{
			return xml;
		}
		int num = xml.IndexOf(identifier);
		if (num < 0)
		{
			return xml;
		}
		// num2 is the newline before the match, or -1 when the match is on the first line, which
		// makes startIndex 0.
		int num2 = xml.Substring(0, num).LastIndexOf("\n");
		int startIndex = num2 + 1;
		// num becomes the distance from the line start to the next newline, so num + 1 also covers
		// that newline: in "a\nXid\nb" with identifier "id", startIndex is 2, num is 3, and
		// "Xid\n" is removed, leaving "a\nb".
		num = xml.Substring(startIndex, xml.Length - num2 - 1).IndexOf("\n");
		// When no newline follows, the line runs to the end of the text.
		if (num <= 0)
		{
			num = xml.Length - startIndex - 1;
		}
		return xml.Replace(xml.Substring(startIndex, num + 1), "");
	}

	/// <summary>
	/// Parses the native request and copies its VsebinskiPodatki element into the template's
	/// VhodniPodatki. It then removes SistemskiPodatki and TehnicniPodatki and returns the
	/// template's XML with the text TehnicniPodatki renamed; returnXMLdoc is modified in place.
	/// </summary>
	internal unsafe static string TransformAPIintoISIScheme(char* xmlData, System.Xml.XmlDocument returnXMLdoc)
	{
		System.Xml.XmlElement technicalData = null;
		string xmlStr = toString(xmlData);
		System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.PreserveWhitespace = true;
		// Malformed request text throws XmlException here.
		xmlDocument.LoadXml(xmlStr);
		// name() compares the qualified name, so the match works under a default namespace but not
		// when the element carries a prefix.
		System.Xml.XmlElement templateInput = (System.Xml.XmlElement)returnXMLdoc.SelectSingleNode("//*[name()='VhodniPodatki']");
		System.Xml.XmlElement requestInput = (System.Xml.XmlElement)xmlDocument.SelectSingleNode("//*[name()='VhodniPodatki']");
		// A path beginning with // searches from the document root, so this finds the first
		// VsebinskiPodatki anywhere in the request, not only under VhodniPodatki.
		System.Xml.XmlElement requestContent = ((requestInput != null) ? ((System.Xml.XmlElement)requestInput.SelectSingleNode("//*[name()='VsebinskiPodatki']")) : null);
		System.Xml.XmlElement systemData = null;
		if (templateInput != null)
		{
			if (requestContent != null)
			{
				// Deep ImportNode is needed because a node from another document cannot be
				// appended directly.
				templateInput.AppendChild(returnXMLdoc.ImportNode(requestContent, true));
			}
			systemData = (System.Xml.XmlElement)templateInput.SelectSingleNode("//*[name()='SistemskiPodatki']");
		}
		if (templateInput != null)
		{
			technicalData = (System.Xml.XmlElement)templateInput.SelectSingleNode("//*[name()='TehnicniPodatki']");
		}
		else
		{
			technicalData = null;
		}
		if (systemData != null)
		{
			templateInput.RemoveChild(systemData);
		}
		if (technicalData != null)
		{
			templateInput.RemoveChild(technicalData);
		}
		// SistemskiPodatki is searched for again after the first removal, so a second occurrence
		// found by the same search is removed in turn.
		if (templateInput != null)
		{
			systemData = (System.Xml.XmlElement)templateInput.SelectSingleNode("//*[name()='SistemskiPodatki']");
		}
		else
		{
			systemData = null;
		}
		if (systemData != null)
		{
			templateInput.RemoveChild(systemData);
		}
		// The replacement is textual, so it renames both tags of each element and also changes the
		// word wherever it appears in attribute values or text.
		return returnXMLdoc.InnerXml.Replace("TehnicniPodatki", "VsebinskiPodatki");
	}
}
