// Stand-in for the third-party ZPlayerPrefs asset (encrypted PlayerPrefs). Not that asset's code:
// each int is kept in PlayerPrefs under a hashed name, encrypted with a key made from the password
// and salt given to Initialize, so a value saved under one pair is not found under another.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    static byte[] key;

    public static void Initialize(string password, string salt) =>
        key = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA256, 32);

    static string Name(string name) => Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(name)));

    public static void SetInt(string name, int value)
    {
        using Aes aes = Aes.Create();
        aes.Key = key;
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        byte[] data = aes.EncryptCbc(BitConverter.GetBytes(value), iv);
        PlayerPrefs.SetString(Name(name), Convert.ToBase64String(iv) + ":" + Convert.ToBase64String(data));
    }

    public static int GetInt(string name)
    {
        string stored = PlayerPrefs.GetString(Name(name));
        if (stored == "") return 0;
        using Aes aes = Aes.Create();
        aes.Key = key;
        string[] parts = stored.Split(':');
        return BitConverter.ToInt32(aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromBase64String(parts[0])));
    }

    public static void Save() => PlayerPrefs.Save();
}
