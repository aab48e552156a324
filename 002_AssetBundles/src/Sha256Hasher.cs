/*
 * Hashes text or raw bytes with SHA-256 and compares two strings by their UTF-8 bytes; string
 * input is UTF-8 encoded before hashing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class Sha256Hasher
{
    public static byte[] HashString(string s)
    {
        if (s == null)
        {
            throw new ArgumentNullException("s");
        }
        return ComputeSha256(Encoding.UTF8.GetBytes(s));
    }

    public static bool AreEqualUtf8(string left, string right)
    {
        // A null on either side yields false instead of throwing, so even two nulls compare
        // unequal.
        if (left == null || right == null)
        {
            return false;
        }
        byte[] b = Encoding.UTF8.GetBytes(left);
        byte[] a = Encoding.UTF8.GetBytes(right);
        return HkdfSha256.FixedTimeEquals(b, a);
    }

    public static byte[] ComputeSha256(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }
        // A new SHA256 instance is created and disposed on every call.
        using (SHA256 a = SHA256.Create())
        {
            return a.ComputeHash(data);
        }
    }
}
