using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


public partial class MyCertificateValidation: ICertificatePolicy 
{
    private static String GetProblemMessage(CertificateProblem Problem)
	{
		String msg = "";

		// Enum.GetName returns null for a value with no named member, such as a combined or
		// out-of-range code, so that case gets a fixed text.
		String sPolicyError = Enum.GetName(typeof(CertificateProblem), Problem);
		if (sPolicyError != null)
			msg += sPolicyError;
		else
			msg = "Unknown Certificate Problem";

		return msg;
	}

	/// <summary>
	/// A problem of 0 accepts the certificate. Any other is recorded as the current error and
	/// answered with DefaultValidate.
	/// </summary>
	public bool CheckValidationResult(ServicePoint sp, X509Certificate cert, WebRequest request, int problem)
	{
		if (problem == 0)
			return true;

		Module1.setErrorCode(GetProblemMessage((CertificateProblem)problem), "CertificateProblem", "CheckValidationResult");
		return DefaultValidate;
	}

	public MyCertificateValidation()
    {

    }

    static public bool DefaultValidate = false;
}
