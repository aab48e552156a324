/*
 * Decides whether a URL's host is on a fixed list of SHA-256 hashes, and acts on the answer
 * through EnforceBlock. The list holds only 19 digests of lower-cased host names, so the host
 * taken from a URL is hashed the same way and compared entry by entry. Before any lookup,
 * VerifyIntegrity hashes the whole list once and compares the result with ExpectedListHash,
 * throwing if they differ; a passing result is cached in a volatile flag guarded by a lock.
 * EnforceBlock calls CMEFIAKIGOP whenever the host does not match or anything throws, and it sets
 * a flag that makes every later call do the same.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static partial class HostBlocklist
{
  /// <summary>
  /// Each entry is the 32-byte SHA-256 of one host name, lower-cased and ASCII-encoded, exactly as
  /// IsHostBlocked computes it. Order matters as well, because VerifyIntegrity hashes the entries
  /// back to back. Adding, removing, editing or reordering any entry therefore also requires
  /// replacing ExpectedListHash.
  /// </summary>
  private static readonly byte[][] BlockedHostHashes = new byte[19][]
  {
    new byte[32 /*0x20*/]
    {
      (byte) 185,
      (byte) 123,
      (byte) 112,
      (byte) 86,
      (byte) 119,
      (byte) 236,
      (byte) 32,
      (byte) 23,
      (byte) 107,
      (byte) 244,
      (byte) 60,
      (byte) 135,
      (byte) 237,
      (byte) 110,
      (byte) 175,
      (byte) 112,
      (byte) 125,
      (byte) 223,
      (byte) 15,
      (byte) 79,
      (byte) 227,
      (byte) 189,
      (byte) 204,
      (byte) 8,
      (byte) 94,
      (byte) 204,
      (byte) 214,
      (byte) 128,
      (byte) 27,
      (byte) 105,
      (byte) 184,
      (byte) 59
    },
    new byte[32 /*0x20*/]
    {
      (byte) 137,
      (byte) 123,
      (byte) 126,
      (byte) 112,
      (byte) 218,
      (byte) 95,
      (byte) 50,
      (byte) 103,
      (byte) 241,
      (byte) 98,
      (byte) 94,
      (byte) 127,
      (byte) 66,
      (byte) 141,
      (byte) 37,
      (byte) 166,
      (byte) 229,
      (byte) 65,
      (byte) 154,
      (byte) 10,
      (byte) 248,
      (byte) 85,
      (byte) 227,
      (byte) 77,
      (byte) 241,
      (byte) 230,
      (byte) 7,
      (byte) 95,
      (byte) 171,
      (byte) 183,
      (byte) 202,
      (byte) 164
    },
    new byte[32 /*0x20*/]
    {
      (byte) 181,
      (byte) 86,
      (byte) 201,
      (byte) 25,
      (byte) 15,
      (byte) 86,
      (byte) 114,
      (byte) 246,
      (byte) 14,
      (byte) 63,
      (byte) 163,
      (byte) 247,
      (byte) 1,
      (byte) 150,
      (byte) 195,
      (byte) 93,
      (byte) 139,
      (byte) 4,
      (byte) 219,
      (byte) 128,
      (byte) 100,
      (byte) 26,
      (byte) 80,
      (byte) 80,
      (byte) 153,
      (byte) 182,
      (byte) 103,
      (byte) 109,
      (byte) 0,
      byte.MaxValue,
      (byte) 124,
      (byte) 72
    },
    new byte[32 /*0x20*/]
    {
      (byte) 169,
      (byte) 216,
      (byte) 157,
      (byte) 152,
      (byte) 200,
      (byte) 222,
      (byte) 36,
      (byte) 179,
      (byte) 162,
      (byte) 2,
      (byte) 104,
      (byte) 77,
      (byte) 134,
      (byte) 96 /*0x60*/,
      (byte) 70,
      (byte) 214,
      (byte) 26,
      (byte) 179,
      (byte) 238,
      (byte) 73,
      (byte) 120,
      (byte) 234,
      (byte) 180,
      (byte) 43,
      (byte) 37,
      (byte) 85,
      (byte) 105,
      (byte) 168,
      (byte) 246,
      (byte) 139,
      (byte) 240,
      (byte) 143
    },
    new byte[32 /*0x20*/]
    {
      (byte) 120,
      (byte) 123,
      (byte) 66,
      (byte) 170,
      (byte) 8,
      (byte) 53,
      (byte) 115,
      (byte) 185,
      (byte) 157,
      (byte) 73,
      (byte) 2,
      (byte) 126,
      (byte) 90,
      (byte) 3,
      (byte) 150,
      (byte) 230,
      (byte) 39,
      (byte) 71,
      (byte) 86,
      (byte) 232,
      (byte) 12,
      (byte) 133,
      (byte) 5,
      (byte) 36,
      (byte) 22,
      (byte) 165,
      (byte) 180,
      (byte) 26,
      (byte) 156,
      (byte) 137,
      (byte) 78,
      (byte) 188
    },
    new byte[32 /*0x20*/]
    {
      (byte) 204,
      (byte) 191,
      (byte) 162,
      (byte) 164,
      (byte) 43,
      (byte) 171,
      (byte) 7,
      (byte) 169,
      (byte) 30,
      (byte) 135,
      (byte) 215,
      (byte) 71,
      (byte) 177,
      (byte) 248,
      (byte) 142,
      (byte) 139,
      (byte) 44,
      (byte) 163,
      (byte) 44,
      (byte) 194,
      (byte) 16 /*0x10*/,
      (byte) 75,
      (byte) 215,
      (byte) 105,
      (byte) 222,
      (byte) 191,
      (byte) 106,
      (byte) 79,
      (byte) 206,
      (byte) 252,
      (byte) 32 /*0x20*/,
      (byte) 83
    },
    new byte[32 /*0x20*/]
    {
      (byte) 205,
      (byte) 150,
      (byte) 63,
      (byte) 14,
      (byte) 213,
      (byte) 120,
      (byte) 162,
      (byte) 237,
      (byte) 12,
      (byte) 56,
      (byte) 248,
      (byte) 159,
      (byte) 206,
      (byte) 96 /*0x60*/,
      (byte) 208,
      (byte) 32 /*0x20*/,
      (byte) 231,
      (byte) 59,
      (byte) 148,
      (byte) 169,
      (byte) 240,
      (byte) 168,
      (byte) 211,
      (byte) 126,
      (byte) 218,
      (byte) 135,
      (byte) 88,
      (byte) 114,
      (byte) 93,
      (byte) 208,
      (byte) 164,
      (byte) 222
    },
    new byte[32 /*0x20*/]
    {
      (byte) 64,
      (byte) 89,
      (byte) 224, /*0xE0*/
      (byte) 16 /*0x10*/,
      (byte) 40,
      (byte) 193,
      (byte) 126,
      (byte) 20,
      (byte) 216,
      (byte) 207,
      (byte) 59,
      (byte) 167,
      (byte) 93,
      (byte) 167,
      (byte) 42,
      (byte) 62,
      (byte) 240,
      (byte) 202,
      (byte) 29,
      (byte) 153,
      (byte) 246,
      (byte) 139,
      (byte) 225,
      (byte) 88,
      (byte) 84,
      (byte) 28,
      (byte) 116,
      (byte) 219,
      (byte) 19,
      (byte) 22,
      (byte) 22,
      (byte) 232
    },
    new byte[32 /*0x20*/]
    {
      (byte) 156,
      (byte) 174,
      (byte) 210,
      (byte) 91,
      (byte) 26,
      (byte) 10,
      (byte) 35,
      (byte) 78,
      (byte) 245,
      (byte) 11,
      (byte) 6,
      (byte) 243,
      (byte) 229, /*0xE5*/
      (byte) 180,
      (byte) 120,
      (byte) 31 /*0x1F*/,
      (byte) 94,
      (byte) 54,
      (byte) 117,
      (byte) 187,
      (byte) 103,
      (byte) 188,
      (byte) 57,
      (byte) 175,
      (byte) 139,
      (byte) 147,
      (byte) 55,
      (byte) 17,
      (byte) 186,
      (byte) 159,
      (byte) 139,
      (byte) 175
    },
    new byte[32 /*0x20*/]
    {
      (byte) 157,
      (byte) 204,
      (byte) 188,
      (byte) 57,
      (byte) 69,
      (byte) 54,
      (byte) 23,
      (byte) 157,
      (byte) 106,
      (byte) 243,
      (byte) 185,
      (byte) 236,
      (byte) 31 /*0x1F*/,
      (byte) 148,
      (byte) 238,
      (byte) 176,
      (byte) 25,
      (byte) 161,
      (byte) 90,
      (byte) 28,
      (byte) 245,
      (byte) 74,
      (byte) 120,
      (byte) 115,
      (byte) 96 /*0x60*/,
      (byte) 222,
      (byte) 209,
      (byte) 99,
      (byte) 4,
      (byte) 227,
      (byte) 173,
      (byte) 118
    },
    new byte[32 /*0x20*/]
    {
      (byte) 145,
      (byte) 38,
      (byte) 123,
      (byte) 208,
      (byte) 22,
      (byte) 107,
      (byte) 168,
      (byte) 239,
      (byte) 187,
      (byte) 9,
      (byte) 113,
      (byte) 70,
      (byte) 118,
      (byte) 215,
      (byte) 162,
      (byte) 59,
      (byte) 184,
      (byte) 158,
      (byte) 59,
      (byte) 76,
      (byte) 246,
      (byte) 181,
      (byte) 32 /*0x20*/,
      (byte) 209,
      (byte) 87,
      (byte) 178,
      (byte) 251,
      (byte) 192,
      (byte) 61,
      (byte) 60,
      (byte) 187,
      (byte) 197
    },
    new byte[32 /*0x20*/]
    {
      (byte) 119,
      (byte) 118,
      (byte) 24,
      (byte) 54,
      (byte) 84,
      (byte) 175,
      (byte) 146,
      (byte) 135,
      (byte) 35,
      (byte) 79,
      (byte) 26,
      (byte) 155,
      (byte) 11,
      (byte) 232,
      (byte) 123,
      (byte) 4,
      (byte) 132,
      (byte) 158,
      (byte) 47,
      (byte) 33,
      (byte) 40,
      (byte) 115,
      (byte) 104,
      (byte) 204,
      (byte) 37,
      (byte) 54,
      (byte) 46,
      (byte) 161,
      (byte) 177,
      (byte) 13,
      (byte) 107,
      (byte) 183
    },
    new byte[32 /*0x20*/]
    {
      (byte) 185,
      (byte) 184,
      (byte) 83,
      (byte) 108,
      (byte) 87,
      (byte) 154,
      (byte) 180,
      (byte) 114,
      (byte) 58,
      (byte) 152,
      (byte) 174,
      (byte) 95,
      (byte) 133,
      (byte) 149,
      (byte) 10,
      (byte) 151,
      (byte) 3,
      (byte) 66,
      (byte) 176,
      (byte) 100,
      (byte) 129,
      (byte) 157,
      (byte) 45,
      (byte) 107,
      (byte) 34,
      (byte) 246,
      (byte) 218,
      (byte) 236,
      (byte) 94,
      (byte) 19,
      (byte) 103,
      (byte) 228
    },
    new byte[32 /*0x20*/]
    {
      (byte) 170,
      (byte) 17,
      (byte) 214,
      (byte) 8,
      (byte) 96 /*0x60*/,
      (byte) 142,
      (byte) 121,
      (byte) 183,
      (byte) 247,
      (byte) 106,
      (byte) 64,
      (byte) 125,
      (byte) 60,
      (byte) 244,
      (byte) 108,
      (byte) 55,
      (byte) 152,
      (byte) 240,
      (byte) 199,
      (byte) 47,
      (byte) 181,
      (byte) 127,
      (byte) 195,
      (byte) 147,
      (byte) 222,
      (byte) 252,
      (byte) 117,
      (byte) 214,
      (byte) 56,
      (byte) 17,
      (byte) 96 /*0x60*/,
      (byte) 241
    },
    new byte[32 /*0x20*/]
    {
      (byte) 25,
      (byte) 65,
      (byte) 131,
      (byte) 182,
      (byte) 78,
      (byte) 217,
      (byte) 247,
      (byte) 149,
      (byte) 82,
      (byte) 78,
      (byte) 6,
      (byte) 21,
      (byte) 31 /*0x1F*/,
      (byte) 114,
      (byte) 148,
      (byte) 174,
      (byte) 238,
      (byte) 230,
      (byte) 227,
      (byte) 164,
      (byte) 76,
      (byte) 6,
      (byte) 195,
      (byte) 20,
      (byte) 238,
      (byte) 146,
      (byte) 253,
      (byte) 107,
      (byte) 71,
      (byte) 23,
      (byte) 28,
      (byte) 37
    },
    new byte[32 /*0x20*/]
    {
      (byte) 185,
      (byte) 2,
      (byte) 118,
      (byte) 128,
      (byte) 240, /*0xF0*/
      (byte) 229, /*0xE5*/
      (byte) 66,
      (byte) 122,
      (byte) 142,
      (byte) 246,
      (byte) 231,
      (byte) 196,
      (byte) 61,
      (byte) 229, /*0xE5*/
      (byte) 138,
      (byte) 5,
      (byte) 84,
      (byte) 29,
      (byte) 18,
      (byte) 179,
      (byte) 116,
      (byte) 97,
      (byte) 167,
      (byte) 29,
      (byte) 165,
      (byte) 190,
      (byte) 159,
      (byte) 140,
      (byte) 168,
      (byte) 129,
      (byte) 120,
      (byte) 140
    },
    new byte[32 /*0x20*/]
    {
      (byte) 148,
      (byte) 169,
      (byte) 163,
      (byte) 252,
      (byte) 95,
      (byte) 157,
      (byte) 119,
      (byte) 164,
      (byte) 15,
      (byte) 4,
      (byte) 9,
      (byte) 173,
      (byte) 159,
      (byte) 199,
      (byte) 164,
      (byte) 47,
      (byte) 111,
      (byte) 222,
      (byte) 10,
      (byte) 186,
      (byte) 91,
      (byte) 57,
      (byte) 176,
      (byte) 200,
      (byte) 17,
      (byte) 68,
      (byte) 49,
      (byte) 41,
      (byte) 0,
      (byte) 147,
      (byte) 116,
      (byte) 114
    },
    new byte[32 /*0x20*/]
    {
      (byte) 62,
      (byte) 43,
      (byte) 21,
      (byte) 50,
      (byte) 234, /*0xEA*/
      (byte) 85,
      (byte) 181,
      (byte) 150,
      (byte) 16 /*0x10*/,
      (byte) 236,
      (byte) 186,
      (byte) 113,
      (byte) 135,
      (byte) 218,
      (byte) 248,
      (byte) 176,
      (byte) 101,
      (byte) 190,
      (byte) 167,
      (byte) 139,
      (byte) 128,
      (byte) 119,
      (byte) 211,
      (byte) 13,
      (byte) 220,
      (byte) 23,
      (byte) 157,
      (byte) 144,
      (byte) 117,
      (byte) 51,
      (byte) 191,
      (byte) 196
    },
    new byte[32 /*0x20*/]
    {
      (byte) 99,
      (byte) 90,
      (byte) 86,
      (byte) 147,
      (byte) 239, /*0xEF*/
      (byte) 98,
      (byte) 0,
      (byte) 82,
      (byte) 96 /*0x60*/,
      (byte) 90,
      (byte) 105,
      (byte) 29,
      (byte) 234, /*0xEA*/
      (byte) 73,
      (byte) 5,
      (byte) 248,
      (byte) 89,
      (byte) 248,
      (byte) 5,
      (byte) 5,
      (byte) 39,
      (byte) 56,
      (byte) 100,
      (byte) 230, /*0xE6*/
      (byte) 214,
      (byte) 33,
      (byte) 155,
      (byte) 97,
      (byte) 192, /*0xC0*/
      (byte) 52,
      (byte) 78,
      (byte) 252
    }
  };
  /// <summary>
  /// SHA-256 over all entries of BlockedHostHashes joined in array order (19 × 32 = 608 bytes),
  /// with no separators or length prefixes between them.
  /// </summary>
  private static readonly byte[] ExpectedListHash = new byte[32 /*0x20*/]
  {
    (byte) 209,
    (byte) 64,
    (byte) 28,
    (byte) 221,
    (byte) 224, /*0xE0*/
    (byte) 134,
    (byte) 44,
    (byte) 91,
    (byte) 97,
    (byte) 169, /*0xA9*/
    (byte) 222,
    (byte) 200, /*0xC8*/
    (byte) 85,
    (byte) 17,
    (byte) 234, /*0xEA*/
    (byte) 141,
    (byte) 120,
    (byte) 120,
    (byte) 117,
    (byte) 157,
    (byte) 194, /*0xC2*/
    (byte) 192, /*0xC0*/
    (byte) 108,
    (byte) 228,
    (byte) 49,
    (byte) 92,
    (byte) 83,
    (byte) 18,
    (byte) 186,
    (byte) 121,
    (byte) 82,
    (byte) 240
  };
  /// <summary>
  /// Set only after a successful check, so a failed check is repeated, and throws again, on every
  /// later lookup. It is volatile so that the unlocked first read in VerifyIntegrity sees a value
  /// written by another thread.
  /// </summary>
  private static volatile bool integrityVerified = false;
  /// <summary>
  /// Nothing in this class ever clears it once it is true, so every later EnforceBlock call invokes
  /// CMEFIAKIGOP at its start, whatever the URL.
  /// </summary>
  private static volatile bool blockTriggered = false;
  /// <summary>
  /// Private lock object that serializes only VerifyIntegrity's check-and-set; lookups themselves
  /// take no lock.
  /// </summary>
  private static readonly object SyncRoot = new object();

  /// <summary>
  /// Returns true only when the URL parses, has a non-empty host, and that host's hash equals one
  /// of the listed entries. Every other input yields false rather than an error; the only
  /// exceptions come from the integrity check.
  /// </summary>
  public static bool IsHostBlocked(string url)
  {
    // Runs before any input check, so an altered list throws IntegrityException even for null or
    // unparsable input. IsHostBlocked does not catch it, which leaves that to EnforceBlock or to a
    // direct caller.
    HostBlocklist.VerifyIntegrity();
    if (string.IsNullOrEmpty(url))
      return false;
    string hostLower;
    try
    {
      hostLower = new Uri(url).Host;
    }
    catch
    {
      // Relative or malformed addresses make the Uri constructor throw; they are reported as not
      // on the list instead of letting the exception propagate.
      return false;
    }
    // Some absolute URIs, such as file paths, parse with an empty host; those are treated as not
    // on the list.
    if (string.IsNullOrEmpty(hostLower))
      return false;
    byte[] hashBytes;
    using (SHA256 shA256 = SHA256.Create())
      hashBytes = ((HashAlgorithm) shA256).ComputeHash(Encoding.ASCII.GetBytes(hostLower.ToLowerInvariant()));
    // Linear scan that returns at the first match; a miss costs all 19 comparisons.
    for (int index = 0; index < HostBlocklist.BlockedHostHashes.Length; ++index)
    {
      if (HkdfSha256.FixedTimeEquals(hashBytes, HostBlocklist.BlockedHostHashes[index]))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Double-checked locking. The unlocked read skips the lock once the list has been verified. The
  /// second read inside the lock stops two threads that both saw false from hashing the list twice.
  /// </summary>
  private static void VerifyIntegrity()
  {
    if (HostBlocklist.integrityVerified)
      return;
    lock (HostBlocklist.SyncRoot)
    {
      if (HostBlocklist.integrityVerified)
        return;
      byte[] hash;
      using (SHA256 shA256 = SHA256.Create())
      {
        ((HashAlgorithm) shA256).Initialize();
        // Feeding the entries one by one through TransformBlock hashes the same bytes as a single
        // joined buffer. TransformFinalBlock with an empty array is still needed to finish the
        // digest before Hash can be read.
        foreach (byte[] entry in HostBlocklist.BlockedHostHashes)
          ((HashAlgorithm) shA256).TransformBlock(entry, 0, entry.Length, (byte[]) null, 0);
        ((HashAlgorithm) shA256).TransformFinalBlock(new byte[0], 0, 0);
        hash = ((HashAlgorithm) shA256).Hash;
      }
      if (!HkdfSha256.FixedTimeEquals(hash, HostBlocklist.ExpectedListHash))
        throw new HostBlocklist.IntegrityException("hkfx-91");
      // Reached only when the digests match; after a throw the flag stays false.
      HostBlocklist.integrityVerified = true;
    }
  }

  /// <summary>
  /// Takes no action only when the URL's host matches a listed entry. Every other outcome sets
  /// blockTriggered and calls CMEFIAKIGOP: a null, empty or unparsable URL, no match, an altered
  /// list, or any other exception. For example, EnforceBlock(null) reaches IsHostBlocked, gets
  /// false, and so triggers.
  /// </summary>
  public static void EnforceBlock(string url)
  {
    // If CMEFIAKIGOP returns, execution continues into the normal check. A matching URL still
    // returns after this call, and a non-matching one calls CMEFIAKIGOP a second time.
    if (HostBlocklist.blockTriggered)
      HostBlocklist.CMEFIAKIGOP();
    try
    {
      if (HostBlocklist.IsHostBlocked(url))
        return;
      // The flag is set before the call, so it stays set even if CMEFIAKIGOP throws or does not
      // return.
      HostBlocklist.blockTriggered = true;
      HostBlocklist.CMEFIAKIGOP();
    }
    catch (HostBlocklist.IntegrityException)
    {
      // An altered list is handled the same way as a host that is not on it.
      HostBlocklist.blockTriggered = true;
      HostBlocklist.CMEFIAKIGOP();
    }
    catch (Exception)
    {
      // Any other exception from inside the try lands here and calls CMEFIAKIGOP again, including
      // one thrown by the CMEFIAKIGOP call above. An exception from this call itself escapes
      // EnforceBlock.
      HostBlocklist.blockTriggered = true;
      HostBlocklist.CMEFIAKIGOP();
    }
  }

  /// <summary>
  /// Being private, it cannot be caught by type outside HostBlocklist; direct callers of
  /// IsHostBlocked can only catch it as a general Exception. Its message is a fixed code string.
  /// </summary>
  private class IntegrityException : Exception
  {
    public IntegrityException(string message)
      : base(message)
    {
    }
  }
}
