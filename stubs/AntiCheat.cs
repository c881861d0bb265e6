// Stand-in for the Anti-Cheat Toolkit: ObscuredInt and ObscuredFloat keep their value masked in
// memory; PlayerPrefsObscured stores keys and values masked in PlayerPrefs and reads them back.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        static readonly System.Random keys = new System.Random();
        int key;
        int hidden;

        ObscuredInt(int value)
        {
            key = keys.Next(1, int.MaxValue);
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }
        public override string ToString() { return ((int)this).ToString(); }
    }

    public struct ObscuredFloat
    {
        static readonly System.Random keys = new System.Random();
        int key;
        int hidden;

        ObscuredFloat(float value)
        {
            key = keys.Next(1, int.MaxValue);
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return BitConverter.Int32BitsToSingle(value.hidden ^ value.key); }
        public override string ToString() { return ((float)this).ToString(); }
    }
}

namespace CodeStage.AntiCheat
{
    public static class PlayerPrefsObscured
    {
        /// <summary>A placeholder mask key, as the toolkit lets each game set its own.</summary>
        public static string encryptionKey = "YOUR_OBSCURED_PREFS_KEY";

        static string Mask(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)encryptionKey[i % encryptionKey.Length];
            return Convert.ToBase64String(bytes);
        }

        static string Unmask(string stored)
        {
            byte[] bytes = Convert.FromBase64String(stored);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)encryptionKey[i % encryptionKey.Length];
            return Encoding.UTF8.GetString(bytes);
        }

        static void Set(string key, string value) { PlayerPrefs.SetString(Mask(key), Mask(value)); }
        static string Get(string key)
        {
            string stored = PlayerPrefs.GetString(Mask(key), null);
            return stored == null ? null : Unmask(stored);
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key);
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key);
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
