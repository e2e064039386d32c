// A small working replacement for the ZPlayerPrefs plug-in: keys and values stored encrypted
// (AES, keyed from Initialize's password and salt) through PlayerPrefs, and read back.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
	static byte[] aesKey, aesIV;

	public static void Initialize(string newPassword, string newSalt)
	{
		byte[] derived = Rfc2898DeriveBytes.Pbkdf2(newPassword, Encoding.UTF8.GetBytes(newSalt), 1000, HashAlgorithmName.SHA256, 48);
		aesKey = derived[..32];
		aesIV = derived[32..];
	}

	static string Encrypt(string plain)
	{
		using Aes aes = Aes.Create();
		aes.Key = aesKey;
		return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aesIV));
	}

	static string Decrypt(string cipher)
	{
		using Aes aes = Aes.Create();
		aes.Key = aesKey;
		return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), aesIV));
	}

	public static void SetString(string key, string value) => PlayerPrefs.SetString(Encrypt(key), Encrypt(value));

	public static string GetString(string key, string defaultValue)
	{
		string stored = PlayerPrefs.GetString(Encrypt(key), null);
		return stored == null ? defaultValue : Decrypt(stored);
	}

	public static void SetInt(string key, int value) => SetString(key, value.ToString());

	public static int GetInt(string key) => int.Parse(GetString(key, "0"));

	public static void Save() => PlayerPrefs.Save();
}
