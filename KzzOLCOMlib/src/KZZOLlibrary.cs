/*
 * Declares the platform-invoke entry points into the native DLL. All use Unicode strings and the
 * cdecl calling convention. Each takes a StringBuilder buffer and a size passed by ref, which fits
 * the two-step size-query then fill pattern that KZZ uses.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace KzzOLCOMlib
{
  internal class KZZOLlibrary
  {

    /// <summary>
    /// With CharSet.Unicode, strings marshal as UTF-16. The StringBuilder travels in and out, and
    /// its capacity bounds what the native side can write into it.
    /// </summary>
    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Login(string servername, int port, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Logout(int handle, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetData(int handle, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetKZZ(int handle, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetMTP(int handle, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int SetData(int handle, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int SetMTP(int handle, StringBuilder xmlData, ref int size);

    [DllImport("IHIS2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int VerifySystem(int verificationType, StringBuilder xmlData, ref int size);

  }
}
