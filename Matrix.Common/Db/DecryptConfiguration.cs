using System.IO;

namespace Matrix.Common.Db
{
    /// <summary>
    /// Reads the database passwords that EncryptConfig writes into EncryptedConfiguration.DAT.
    /// </summary>
    public static class DecryptConfiguration
    {
        public static string Decrypt(string key)
        {
            using (var file = new KeyValueFile(Path.Combine(MatrixApplication.SystemResourcePath, "EncryptedConfiguration.DAT")))
            {
                return file.GetEnc(key, string.Empty);
            }
        }
    }
}
