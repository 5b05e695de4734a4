/*
 * Calls Module1's helpers, PinBox and MyCertificateValidation directly and checks each result.
 * Methods that report through pointers get a local's address, and arrays or strings they read as
 * raw pointers are pinned with fixed. Failures show both as the returned code and in AppSettings'
 * static error fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace IHIS2.Tests
{
	/// <summary>
	/// The rules of Module1 and the public classes of the IHIS2 part.
	/// </summary>
	public unsafe class Module1Tests
	{
		private const uint ATRRefused = 184549397u;

		[Fact]
		public void PinBoxOpensWithItsLabelAndNoControlBox()
		{
			using (PinBox pinBox = new PinBox())
			{
				pinBox.Show();
				Application.DoEvents();
				Assert.True(pinBox.Visible);
				Assert.False(pinBox.ControlBox);
				Assert.Equal("Vnesite PIN preko čitalnika ...", pinBox.Controls.OfType<Label>().Single().Text);
				pinBox.Close();
			}
		}

		[Fact]
		public void CertificateValidationAcceptsNoProblemAndRecordsAnyOther()
		{
			MyCertificateValidation policy = new MyCertificateValidation();
			// Zero is accepted. Any other code is refused, and its CertificateProblem name goes to
			// AppSettings, or Unknown Certificate Problem for a code outside the enum such as 5.
			Assert.True(policy.CheckValidationResult(null, null, null, 0));
			Assert.False(policy.CheckValidationResult(null, null, null, unchecked((int)0x800B010B)));
			Assert.Equal("TRUST_E_FAIL", AppSettings.currentErrorCode);
			Assert.Equal("CheckValidationResult", AppSettings.currentErrorInFunction);
			Assert.False(policy.CheckValidationResult(null, null, null, 5));
			Assert.Equal("Unknown Certificate Problem", AppSettings.currentErrorCode);
		}

		/// <summary>
		/// Returns the version byte written through the pointer when the result is 0, else the
		/// error code, which is far above any byte value.
		/// </summary>
		private static uint CheckATR(params byte[] atr)
		{
			byte version = 0;
			fixed (byte* data = atr)
			{
				uint result = Module1.checkATRVerOS(data, (uint)atr.Length, &version);
				return result == 0 ? version : result;
			}
		}

		[Fact]
		public void CheckATRVerOSGivesTheVersionByteOfAnATRThatTheRulesAccept()
		{
			// T0 0x15 announces only TA1 (0x11) and five historical bytes, 80 01 02 03 42, making
			// eight bytes in all. The last historical byte, 0x42, comes back.
			Assert.Equal(0x42u, CheckATR(0x3B, 0x15, 0x11, 0x80, 0x01, 0x02, 0x03, 0x42));
			// A TD1 byte brings a check byte: bytes 1 to the end XOR to zero.
			Assert.Equal(0x05u, CheckATR(0x3F, 0x85, 0x01, 0x01, 0x02, 0x03, 0x04, 0x05, 0x85));
		}

		[Fact]
		public void CheckATRVerOSRefusesABadATR()
		{
			// Refused in turn: first byte 0x3C; one byte short of what T0 announces; T0 0x55,
			// which adds TC1 to TA1; and a check byte 0x80 that leaves the XOR at 0x05.
			Assert.Equal(ATRRefused, CheckATR(0x3C, 0x15, 0x11, 0x80, 0x01, 0x02, 0x03, 0x42));
			Assert.Equal(ATRRefused, CheckATR(0x3B, 0x15, 0x11, 0x80, 0x01, 0x02, 0x03));
			Assert.Equal(ATRRefused, CheckATR(0x3B, 0x55, 0x11, 0x11, 0x80, 0x01, 0x02, 0x03, 0x42));
			Assert.Equal(ATRRefused, CheckATR(0x3F, 0x85, 0x01, 0x01, 0x02, 0x03, 0x04, 0x05, 0x80));
		}

		[Fact]
		public void SettingsListsMatchAddAndRemoveItems()
		{
			// Matching ignores case and surrounding spaces. With the last flag set, a list item
			// contained in the searched text also counts, so card matches smartcard reader.
			Assert.True(Module1.isItemInList("a;B;c", " b ", false));
			Assert.False(Module1.isItemInList("key;card", "smartcard reader", false));
			Assert.True(Module1.isItemInList("key;card", "smartcard reader", true));
			// Adding trims the item, puts no separator before a first item and skips one already
			// present in another case. Removing drops every case-insensitive match and all empty
			// entries.
			Assert.Equal("a", Module1.addItemToList("", " a "));
			Assert.Equal("a;b", Module1.addItemToList("a", "b"));
			Assert.Equal("a;b", Module1.addItemToList("a;b", "B"));
			Assert.Equal("a;c", Module1.removeItemFromList("a;;B;c;b", "b"));
			Assert.Equal("a;c", Module1.removeItemFromList("a;c", "x"));
		}

		[Fact]
		public void FindCertificateInCollectionCountsMatchesAndGivesTheLastIndex()
		{
			X509Certificate2 certificate = new X509Certificate2(Convert.FromBase64String("MIIBbzCCARagAwIBAgIDEjSrMAoGCCqGSM49BAMCMBUxEzARBgNVBAMMCklISVMyIFRlc3QwIBcNMjYxMjEzMTE0MTE1WhgPMjEyNjExMTkxMTQxMTVaMBUxEzARBgNVBAMMCklISVMyIFRlc3QwWTATBgcqhkjOPQIBBggqhkjOPQMBBwNCAASB2sHo53Lgt2JXAOufcMNxmPnegDwNMJeE24adJ3L3LEddV0WyxFrAmTJLi3xsAdpneL2k7mreN2c8ox/a9i7zo1MwUTAdBgNVHQ4EFgQUwXvOvqornluafiooS1rzsyySpTMwHwYDVR0jBBgwFoAUwXvOvqornluafiooS1rzsyySpTMwDwYDVR0TAQH/BAUwAwEB/zAKBggqhkjOPQQDAgNHADBEAiA3BETm+8y1E3U75u2XOTz6GIhfD/27wRm7UFLAkaMqGwIgT7jF6Ppk3iy8Mebl0P3YGGV8bYPzH0kqVAXuHKSqB4c="));
			X509Certificate2Collection collection = new X509Certificate2Collection(new[] { certificate, certificate });
			int matches = -1;
			// Two copies match, so the count is 2 and the returned index is the last one, 1. A
			// third semicolon part must also match, so 1234AC instead of 1234AB gives -1 and a
			// count of 0. A null collection or empty search text also gives -1.
			Assert.Equal(1, Module1.FindCertificateInCollection(collection, "IHIS2 Test", &matches));
			Assert.Equal(2, matches);
			Assert.Equal(1, Module1.FindCertificateInCollection(collection, "IHIS2 Test;IHIS2 Test;1234AB", &matches));
			Assert.Equal(2, matches);
			Assert.Equal(-1, Module1.FindCertificateInCollection(collection, "IHIS2 Test;IHIS2 Test;1234AC", &matches));
			Assert.Equal(0, matches);
			Assert.Equal(-1, Module1.FindCertificateInCollection(null, "IHIS2 Test", &matches));
			Assert.Equal(-1, Module1.FindCertificateInCollection(collection, "", &matches));
		}

		[Fact]
		public void CanonicalizeAndHashTheData()
		{
			byte[] canonical = Module1.CanonicalizeData("<a  b=\"1\"><c/></a>", new XmlDsigC14NTransform(), Encoding.UTF8);
			// Canonical form collapses attribute whitespace and writes the empty element as start
			// and end tags. The hash is SHA-256 of those bytes, and an unhandled name such as MD5
			// throws.
			Assert.Equal("<a b=\"1\"><c></c></a>", Encoding.UTF8.GetString(canonical));
			Assert.Equal(new SHA256Managed().ComputeHash(canonical), Module1.CanonicalizeAndHashData("<a  b=\"1\"><c/></a>", new XmlDsigC14NTransform(), "SHA256", Encoding.UTF8));
			Assert.Throws<ArgumentException>(() => Module1.HashDataManaged(canonical, "MD5"));
		}

		[Fact]
		public void LoadIHIS2ConfigLoadsTheShippedFileOrRecordsTheError()
		{
			XmlDocument config = null;
			Assert.Equal(0u, Module1.loadIHIS2Config(AppSettings.currentDir, &config));
			Assert.Equal("IHIS2config", config.DocumentElement.Name);

			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				// A folder without IHIS2config.xml gives one code and records the function name. A
				// file whose root is never closed gives another code.
				Assert.Equal(184549379u, Module1.loadIHIS2Config(folder, &config));
				Assert.Equal("loadIHIS2Config", AppSettings.currentErrorInFunction);
				File.WriteAllText(Path.Combine(folder, "IHIS2config.xml"), "<IHIS2config>");
				Assert.Equal(184549401u, Module1.loadIHIS2Config(folder, &config));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void RequestIsTurnedIntoTheSchemesForm()
		{
			// The marker is removed together with the newline after it. At the very end only the
			// marker is removed, so the newline before it stays.
			Assert.Equal("<a>\n<b/>\n</a>", Module1.removeXmlTemplateIdentifier("<a>\n<!--T1-->\n<b/>\n</a>", "<!--T1-->"));
			Assert.Equal("<a/>", Module1.removeXmlTemplateIdentifier("<!--T1-->\n<a/>", "<!--T1-->"));
			Assert.Equal("<a/>\n", Module1.removeXmlTemplateIdentifier("<a/>\n<!--T1-->", "<!--T1-->"));
			XmlDocument template = new XmlDocument();
			template.Load(Module1.getXmlFromString("<S><VhodniPodatki><SistemskiPodatki/><TehnicniPodatki/></VhodniPodatki></S>"));
			fixed (char* request = "<Z><VhodniPodatki><VsebinskiPodatki><X>1</X></VsebinskiPodatki></VhodniPodatki></Z>")
			{
				// The result keeps the template's root S but takes the request's VhodniPodatki
				// content, so the template's empty SistemskiPodatki and TehnicniPodatki are gone.
				Assert.Equal("<S><VhodniPodatki><VsebinskiPodatki><X>1</X></VsebinskiPodatki></VhodniPodatki></S>", Module1.TransformAPIintoISIScheme(request, template));
			}
		}

		[Fact]
		public void SetGlobalDataKeepsOneReplyBufferAndReportsItsSize()
		{
			int size;
			fixed (char* first = "first")
			{
				Module1.SetGlobalData(first, &size);
			}
			fixed (char* second = "second reply")
			{
				Module1.SetGlobalData(second, &size);
			}
			// Size counts bytes including the terminator: second reply is 12 chars plus one, times
			// 2, giving 26. Only the second reply is held, and passing null frees the buffer and
			// reports 0.
			Assert.Equal(26, size);
			Assert.Equal("second reply", new string(Module1.GlobalXmlData));
			Module1.SetGlobalData(null, &size);
			Assert.True(Module1.GlobalXmlData == null);
			Assert.Equal(0, size);
		}

		[Fact]
		public void SmallRules()
		{
			// A code without a mapping, such as 184550150, comes back unchanged.
			Assert.Equal(184549457, Module1.PINManagerErrorMapping(184550144));
			Assert.Equal(184550150, Module1.PINManagerErrorMapping(184550150));
			Assert.Matches("^\"[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}\"$", Module1.getCurrentDateAndTime());
			Version os = Environment.OSVersion.Version;
			Assert.Equal(os.Major > 5 || (os.Major == 5 && os.Minor >= 1), Module1.IsCorrectOSVersion());
		}
	}
}
