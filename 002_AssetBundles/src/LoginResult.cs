/// <summary>
/// Carries the device id, hash, certificate, signature, nonce and IntegrityVerdict from one check.
/// </summary>
public struct LoginResult
{
	public string DeviceId;
	public string Hash;
	public string Certificate;
	public string Signature;
	public string Nonce;
	public IntegrityVerdict Verdict;
}
