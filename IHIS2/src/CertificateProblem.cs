/// <summary>
/// The certificate trust problems that ICertificatePolicy.CheckValidationResult reports, as the
/// int codes the runtime passes.
/// </summary>
internal enum CertificateProblem : int
{
	/// <summary>
	/// The hex literals exceed int.MaxValue, so unchecked casts reinterpret them as negative ints,
	/// which is the form the runtime passes. Without unchecked, the constant conversion would not
	/// compile. The codes run consecutively from 0x800B0101 to 0x800B0110, one per member.
	/// </summary>
	CERT_E_EXPIRED = unchecked((int)0x800B0101),
	CERT_E_VALIDITYPERIODNESTING = unchecked((int)0x800B0102),
	CERT_E_ROLE = unchecked((int)0x800B0103),
	CERT_E_PATHLENCONST = unchecked((int)0x800B0104),
	CERT_E_CRITICAL = unchecked((int)0x800B0105),
	CERT_E_PURPOSE = unchecked((int)0x800B0106),
	CERT_E_ISSUERCHAINING = unchecked((int)0x800B0107),
	CERT_E_MALFORMED = unchecked((int)0x800B0108),
	CERT_E_UNTRUSTEDROOT = unchecked((int)0x800B0109),
	CERT_E_CHAINING = unchecked((int)0x800B010A),
	TRUST_E_FAIL = unchecked((int)0x800B010B),
	CERT_E_REVOKED = unchecked((int)0x800B010C),
	CERT_E_UNTRUSTEDTESTROOT = unchecked((int)0x800B010D),
	CERT_E_REVOCATION_FAILURE = unchecked((int)0x800B010E),
	CERT_E_CN_NO_MATCH = unchecked((int)0x800B010F),
	CERT_E_WRONG_USAGE = unchecked((int)0x800B0110)
}
