/*
 * Detects outside changes to a fixed list of PlayerPrefs string values by keeping an MD5 hex
 * digest of them, salted, under the key "CHECKSUM" plus the salt. The constructor saves a baseline
 * digest when none exists. After changing any guarded value, callers must call StoreChecksumState
 * before VerifyChecksumState, or verification reports a mismatch.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;
using System;

public class PrefsIntegrityGuard
{
  private string salt;
  public bool VerifyChecksumState()
  {
    if (!PlayerPrefs.HasKey("CHECKSUM" + salt))
    {
      // With no stored digest there is nothing to compare against, so the state counts as valid.
      return true;
    }
    string storedChecksum = PlayerPrefs.GetString("CHECKSUM" + salt);
    string currentChecksum = ComputeChecksum();
    return storedChecksum.Equals(currentChecksum);
  }
  private string Md5Hex(string input)
  {
    System.Text.Encoding encoding = new System.Text.UTF8Encoding();
    byte[] inputBytes = encoding.GetBytes(input);
    HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
    byte[] hashBytes = hashAlgorithm.ComputeHash(inputBytes);
    string result = "";
    for (int i = 0; i < hashBytes.Length; i++)
    {
      // Each byte gives two lowercase hex digits, e.g. 10 becomes "0a", so 16 bytes give 32
      // characters.
      result += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
    }
    return result.PadLeft(32, '0');
  }
  public void StoreChecksumState()
  {
    string checksum = ComputeChecksum();
    PlayerPrefs.SetString("CHECKSUM" + salt, checksum);
    PlayerPrefs.Save();
  }
  private List<string> keys = new List<string>();
  public PrefsIntegrityGuard(string salt, params string[] keys)
  {
    this.salt = salt;
    foreach (string key in keys)
    {
      this.keys.Add(key);
    }
    // An existing digest is kept, so a new guard never resets one.
    if (!PlayerPrefs.HasKey("CHECKSUM" + salt))
    {
      StoreChecksumState();
    }
  }
  private string ComputeChecksum()
  {
    string data = "";
    foreach (string key in keys)
    {
      // An absent key adds only "key:", so it hashes the same as an empty value, and changing the
      // key order changes the digest.
      data = data + key + ":";
      if (PlayerPrefs.HasKey(key))
      {
        data = data + PlayerPrefs.GetString(key);
      }
    }
    return Md5Hex(data + salt);
  }
}
