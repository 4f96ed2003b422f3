/*
 * Keeps a text file of key=value lines in memory as a case-insensitive map, plus a list of keys in
 * the order first seen. The constructor loads the file if it exists, and Get and Set work on
 * memory only. Nothing reaches disk until Save, which writes the keys back in that order.
 * SetEnc/GetEnc and SetDPAPIEnc/GetDPAPIEnc store values as base64 text through Set and Get, so
 * each pair must be used together on the same key. Close and Dispose drop the memory without
 * saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Matrix.Common
{
    /// <summary>
    /// A text file of key=value lines. A file that does not exist yet opens empty and is
    /// written by Save.
    /// </summary>
    public sealed class KeyValueFile : IDisposable
    {
        // The key of the values written by SetEnc, which every tool of the suite reads back.
        private static readonly byte[] EncKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Matrix.Common.KeyValueFile"));

        /// <summary>
        /// Lookups ignore case, so "Port" and "PORT" are one key; keys keeps the spelling first set
        /// and fixes the order that Save writes.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> keys = new List<string>();

        public KeyValueFile(string fileName)
        {
            FileName = fileName;
            if (!File.Exists(fileName))
                return;

            foreach (var line in File.ReadAllLines(fileName))
            {
                var index = line.IndexOf('=');
                // A check of index > 0 skips lines with no '=' and lines that begin with one. The
                // key is trimmed but the value is kept as is, so "Port = 80" gives key "Port" and
                // value " 80". A later duplicate key overwrites the value but keeps the first
                // one's place.
                if (index > 0)
                    Set(line.Substring(0, index).Trim(), line.Substring(index + 1));
            }
        }

        public string FileName { get; }

        public string Get(string key, string defaultValue)
        {
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void Set(string key, string value)
        {
            if (!values.ContainsKey(key))
                keys.Add(key);
            values[key] = value ?? string.Empty;
        }

        /// <summary>
        /// Stores the value AES-encrypted with the suite's own key; GetEnc reads it back.
        /// </summary>
        public void SetEnc(string key, string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = EncKey;
                // Each call makes a new random IV, so the same value is stored differently each
                // time; the IV is kept in front of the cipher text because GetEnc needs it.
                aes.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
                // With the default CBC mode and PKCS7 padding, 3 plain bytes become 16, so the
                // stored data is 16 IV bytes plus 16, which is 32 bytes or 44 base64 characters.
                var cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                var data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                Set(key, Convert.ToBase64String(data));
            }
        }

        public string GetEnc(string key, string defaultValue)
        {
            var text = Get(key, null);
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            using (var aes = Aes.Create())
            {
                var data = Convert.FromBase64String(text);
                // BlockSize is 128 bits, so the IV is the first 16 bytes. A stored text that is
                // not base64 throws FormatException instead of returning the default.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.Key = EncKey;
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }

        /// <summary>
        /// Stores the value protected by the machine's data protection (DPAPI); GetDPAPIEnc reads it back
        /// on the same machine only.
        /// </summary>
        public void SetDPAPIEnc(string key, string value)
        {
            // With LocalMachine scope, any account on this machine can read the value back, but no
            // other machine can.
            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value ?? string.Empty), null, DataProtectionScope.LocalMachine);
            Set(key, Convert.ToBase64String(data));
        }

        public string GetDPAPIEnc(string key, string defaultValue)
        {
            var text = Get(key, null);
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.LocalMachine));
        }

        public void Save()
        {
            // GetFullPath comes first, so a bare file name yields the current folder instead of an
            // empty directory name.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
            var builder = new StringBuilder();
            foreach (var key in keys)
                builder.Append(key).Append('=').AppendLine(values[key]);
            // Rewrites the whole file, so lines the constructor skipped are not kept.
            File.WriteAllText(FileName, builder.ToString());
        }

        public void Close()
        {
            // Drops everything in memory without saving; a Save after this writes an empty file.
            values.Clear();
            keys.Clear();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
