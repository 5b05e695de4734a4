/*
 * Exit codes are 0 when the body is printed, 1 when the request fails with a WebException, and 2
 * when there is not exactly one argument. Once the form is shown, it is closed on every path
 * before Main returns.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace IHIS2.Example
{
    /// <summary>
    /// Fetches the https address given on the command line with MyCertificateValidation as the
    /// certificate policy, and shows the PinBox while it waits.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: IHIS2Example HTTPS-ADDRESS");
                return 2;
            }

#pragma warning disable CS0618 // the part's policy is an ICertificatePolicy
            // The policy is process-wide and is set before the request is created, so it applies
            // to this connection.
            ServicePointManager.CertificatePolicy = new MyCertificateValidation();
#pragma warning restore CS0618
            using (PinBox pinBox = new PinBox())
            {
                pinBox.Show();
                // No message loop runs here, so this single pump lets the form paint before
                // GetResponse blocks.
                Application.DoEvents();
                try
                {
                    using (WebResponse response = WebRequest.Create(args[0]).GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        Console.WriteLine(reader.ReadToEnd());
                    }
                    return 0;
                }
                catch (WebException ex)
                {
                    // Only WebException is caught. Any other exception escapes after the finally
                    // block closes the form.
                    Console.WriteLine("Refused: " + ex.Status + ": " + ex.Message);
                    return 1;
                }
                finally
                {
                    pinBox.Close();
                }
            }
        }
    }
}
