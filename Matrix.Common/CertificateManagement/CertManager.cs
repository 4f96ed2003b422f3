using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;

namespace Matrix.Common.CertificateManagement
{
    /// <summary>
    /// The workstation's SSL certificate: where its files are, as EncryptConfig writes them into
    /// CertificateConfiguration.DAT, and whether a certificate belongs to a private key.
    /// </summary>
    public static class CertManager
    {
        public enum CertifcateStatus
        {
            Success,

            /// <summary>
            /// The certificate was not issued for the key: its public key is another one.
            /// </summary>
            CsrNotMatched,

            /// <summary>
            /// The configuration is missing, or its password does not open the key.
            /// </summary>
            InvalidSslConfig,

            /// <summary>
            /// The file is not a certificate.
            /// </summary>
            InvalidCertificate
        }

        private static string ConfigurationFileName => Path.Combine(MatrixApplication.SystemResourcePath, "CertificateConfiguration.DAT");

        /// <summary>
        /// The installed private key.
        /// </summary>
        public static string WskeyFileName => GetConfiguration("KeyFilePath");

        /// <summary>
        /// The private key of the latest certificate request, waiting for its certificate.
        /// </summary>
        public static string WsCsrkeyFileName => GetConfiguration("CsrKeyFilePath");

        /// <summary>
        /// The installed certificate.
        /// </summary>
        public static string WsCertFileName => GetConfiguration("CertFilePath");

        /// <summary>
        /// The password that the private keys are encrypted with.
        /// </summary>
        public static string WsKeyPassword => GetConfiguration("CertPwd");

        public static bool IsValidSSLConfigDataAvailable =>
            !string.IsNullOrEmpty(WskeyFileName) && !string.IsNullOrEmpty(WsCsrkeyFileName) &&
            !string.IsNullOrEmpty(WsCertFileName) && !string.IsNullOrEmpty(WsKeyPassword);

        public static bool IsCertificateFilesExist => File.Exists(WsCertFileName) && File.Exists(WskeyFileName);

        /// <summary>
        /// Tells whether the certificate (PEM or DER) was issued for the private key in the key file
        /// (PEM, encrypted with WsKeyPassword, as openssl writes it): Success when the certificate's
        /// public key is the key's own.
        /// </summary>
        public static CertifcateStatus IsValidCertificate(string certificateFileName, string keyFileName)
        {
            if (!IsValidSSLConfigDataAvailable)
                return CertifcateStatus.InvalidSslConfig;

            X509Certificate certificate;
            try
            {
                certificate = ReadCertificate(certificateFileName);
            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
                return CertifcateStatus.InvalidCertificate;
            }

            if (certificate == null)
                return CertifcateStatus.InvalidCertificate;

            AsymmetricKeyParameter privateKey;
            try
            {
                privateKey = ReadPrivateKey(keyFileName, WsKeyPassword);
            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
                return CertifcateStatus.InvalidSslConfig;
            }

            // The public key of an EC key is its private number times the curve's base point.
            if (privateKey is ECPrivateKeyParameters key &&
                certificate.GetPublicKey() is ECPublicKeyParameters publicKey &&
                publicKey.Parameters.Curve.Equals(key.Parameters.Curve) &&
                publicKey.Q.Equals(key.Parameters.G.Multiply(key.D).Normalize()))
            {
                return CertifcateStatus.Success;
            }

            return CertifcateStatus.CsrNotMatched;
        }

        public static IDisplayCertificate GetInstalledCertificateInfo()
        {
            var certificate = ReadCertificate(WsCertFileName);
            return new DisplayCertificate(certificate.SubjectDN.ToString(), certificate.IssuerDN.ToString(), certificate.NotBefore.ToLocalTime(), certificate.NotAfter.ToLocalTime());
        }

        private static string GetConfiguration(string key)
        {
            try
            {
                using (var file = new KeyValueFile(ConfigurationFileName))
                {
                    return file.GetDPAPIEnc(key, string.Empty);
                }
            }
            catch (Exception ex)
            {
                // A file protected on another machine can't be read here.
                LoggerProvider.Current.Log(ex);
                return string.Empty;
            }
        }

        private static X509Certificate ReadCertificate(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return new X509CertificateParser().ReadCertificate(stream);
            }
        }

        private static AsymmetricKeyParameter ReadPrivateKey(string fileName, string password)
        {
            using (var reader = File.OpenText(fileName))
            {
                var key = new PemReader(reader, new PasswordFinder(password)).ReadObject();
                return key is AsymmetricCipherKeyPair pair ? pair.Private : (AsymmetricKeyParameter)key;
            }
        }

        private sealed class PasswordFinder : IPasswordFinder
        {
            private readonly string password;

            public PasswordFinder(string password)
            {
                this.password = password;
            }

            public char[] GetPassword()
            {
                return password.ToCharArray();
            }
        }
    }
}
