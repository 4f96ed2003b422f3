/*
 * Builds a throwaway installation for certificate tests. Each instance creates a unique lower-case
 * root under the temp folder and sets the static MatrixApplication.RootPath to it. Unless told not
 * to, it then saves a CertificateConfiguration.DAT whose entries, stored with SetDPAPIEnc, name
 * the key, pending key, certificate and CA files inside the certificate folder, along with the key
 * password. Tests then put files at those paths with WriteKey and WriteCertificate. Every
 * certificate an instance writes is signed by that instance's own CA key. Dispose deletes the
 * whole root, so instances must not overlap while RootPath is shared.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Matrix.Common;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Matrix.Tests.Common.CertificateManagement
{
    /// <summary>
    /// An installation in a temporary root whose CertificateConfiguration.DAT names certificate
    /// files in its own Certificate folder, as EncryptConfig writes it, and the keys and
    /// certificates that the tests make: EC P-256 keys encrypted as openssl's req -passout writes
    /// them (PKCS#8, PBES2 with PBKDF2-HMAC-SHA256 and AES-256-CBC), certificates issued by a test CA.
    /// </summary>
    internal sealed class CertificateFiles : IDisposable
    {
        /// <summary>
        /// Stored in the configuration as CertPwd, and also the default password for WriteKey, so
        /// keys that tests write open with the configured password unless the test passes another
        /// one.
        /// </summary>
        public const string Password = "test-password";

        /// <summary>
        /// Shared by all instances for key generation, salts, IVs and certificate signatures.
        /// </summary>
        private static readonly SecureRandom Random = new SecureRandom();
        /// <summary>
        /// The issuer key, made fresh for each instance and kept only in memory.
        /// </summary>
        private readonly AsymmetricCipherKeyPair ca = NewKey();

        public CertificateFiles(bool writeConfiguration = true)
        {
            // Lower case throughout: the Certificate Manager lowercases the chosen file's path, which
            // only Windows's file system takes as the same path.
            Root = Path.Combine(Path.GetTempPath(), "certificatetests-" + Guid.NewGuid());
            Folder = Path.Combine(Root, "certificate");
            Directory.CreateDirectory(Folder);
            // Assigned before the configuration path below is built from
            // MatrixApplication.SystemResourcePath.
            MatrixApplication.RootPath = Root;
            if (!writeConfiguration)
                return;

            var file = new KeyValueFile(Path.Combine(MatrixApplication.SystemResourcePath, "CertificateConfiguration.DAT"));
            file.SetDPAPIEnc("KeyFilePath", InstalledKey);
            file.SetDPAPIEnc("CsrKeyFilePath", PendingKey);
            file.SetDPAPIEnc("CertFilePath", InstalledCertificate);
            file.SetDPAPIEnc("CACertFilePath", Path.Combine(Folder, "ca.crt"));
            file.SetDPAPIEnc("CertPwd", Password);
            file.Save();
        }

        public string Root { get; }

        public string Folder { get; }

        /// <summary>
        /// Computed from Folder on each read; this is the path saved as KeyFilePath.
        /// </summary>
        public string InstalledKey => Path.Combine(Folder, "ws.key");

        /// <summary>
        /// Saved as CsrKeyFilePath.
        /// </summary>
        public string PendingKey => Path.Combine(Folder, "csr.key");

        public string InstalledCertificate => Path.Combine(Folder, "ws.crt");

        /// <summary>
        /// Makes a fresh EC key pair on the P-256 curve (prime256v1). It is static so the ca field
        /// initializer can call it.
        /// </summary>
        public static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(X9ObjectIdentifiers.Prime256v1, Random));
            return generator.GenerateKeyPair();
        }

        public void WriteKey(AsymmetricCipherKeyPair key, string fileName, string password = Password)
        {
            // The IV is 16 bytes, one AES block; the salt is also 16 bytes.
            var salt = new byte[16];
            var iv = new byte[16];
            Random.NextBytes(salt);
            Random.NextBytes(iv);
            // Written into the PBKDF2 parameters below, so a reader derives the key with the same
            // count.
            const int iterations = 2048;

            var kdf = new Pkcs5S2ParametersGenerator(new Sha256Digest());
            kdf.Init(PbeParametersGenerator.Pkcs5PasswordToUtf8Bytes(password.ToCharArray()), salt, iterations);
            // 256 bits gives the 32-byte AES-256 key. MAC parameters are used because only a raw
            // key is needed, with no IV derived from the password.
            var secret = ((KeyParameter)kdf.GenerateDerivedMacParameters(256)).GetKey();

            byte[] encrypted;
            using (var aes = Aes.Create())
            {
                aes.Key = secret;
                aes.IV = iv;
                // The unencrypted key as DER-encoded PKCS#8 PrivateKeyInfo.
                var plain = PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).GetEncoded();
                // Aes.Create defaults to CBC mode with PKCS7 padding, which matches the aes256-CBC
                // scheme declared below.
                encrypted = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            }

            // Records PBES2: PBKDF2 with this salt, iteration count and HMAC-SHA256, then
            // AES-256-CBC with this IV. This is everything a reader needs to decrypt the key with
            // the password.
            var algorithm = new AlgorithmIdentifier(PkcsObjectIdentifiers.IdPbeS2, new PbeS2Parameters(
                new KeyDerivationFunc(PkcsObjectIdentifiers.IdPbkdf2, new Pbkdf2Params(salt, iterations, new AlgorithmIdentifier(PkcsObjectIdentifiers.IdHmacWithSha256, DerNull.Instance))),
                new EncryptionScheme(NistObjectIdentifiers.IdAes256Cbc, new DerOctetString(iv))));
            WritePem(fileName, "ENCRYPTED PRIVATE KEY", new EncryptedPrivateKeyInfo(algorithm, encrypted).GetEncoded());
        }

        /// <summary>
        /// A certificate for the key's public key, issued to the given workstation ID.
        /// </summary>
        public void WriteCertificate(AsymmetricCipherKeyPair key, string fileName, string workstationId = "TEST-WORKSTATION")
        {
            var generator = new X509V3CertificateGenerator();
            // The serial number is the current UTC tick count.
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(new X509Name("CN=Test CA"));
            generator.SetSubjectDN(new X509Name("C=IN,O=Example Org,OU=Example Unit,CN=" + workstationId));
            // The certificate is valid from the start of yesterday (UTC) until one year after
            // today, so it is in force at any time of day the test runs.
            generator.SetNotBefore(DateTime.UtcNow.Date.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.Date.AddYears(1));
            generator.SetPublicKey(key.Public);
            // Signed with ECDSA over SHA-256 using the CA's private key, while the subject key is
            // the caller's public key.
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", ca.Private, Random));
            WritePem(fileName, "CERTIFICATE", certificate.GetEncoded());
        }

        private static void WritePem(string fileName, string type, byte[] data)
        {
            // InsertLineBreaks splits the base64 into 76-character lines separated by CRLF. These
            // are turned into LF, so the whole file uses LF line endings.
            File.WriteAllText(fileName, "-----BEGIN " + type + "-----\n" + Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n") + "\n-----END " + type + "-----\n");
        }

        public void Dispose()
        {
            // Recursive, so the configuration, keys and certificates under the root are all
            // removed.
            Directory.Delete(Root, true);
        }
    }
}
