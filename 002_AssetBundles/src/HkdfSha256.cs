/*
 * SHA-256 helpers of the key-derivation code; the callers use its constant-time comparison of
 * digests.
 */
using System.Security.Cryptography;

public static class HkdfSha256
{
    /// <summary>
    /// True when both arrays hold the same bytes. The time taken depends only on the length, not
    /// on where the arrays differ; arrays of different length (or a null) are unequal.
    /// </summary>
    public static bool FixedTimeEquals(byte[] left, byte[] right)
    {
        if (left == null || right == null)
        {
            return false;
        }
        return CryptographicOperations.FixedTimeEquals(left, right);
    }
}
