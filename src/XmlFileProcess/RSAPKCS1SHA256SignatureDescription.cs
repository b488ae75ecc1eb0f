/*
 * Fills the SignatureDescription base properties with type names and overrides both factory
 * methods, so that each formatter or deformatter they return already hashes with SHA-256.
 */
using System.Security.Cryptography;

namespace ReqRespTagDetailsAPI.XmlFileProcess
{
    /// <summary>
    /// Describes the rsa-sha256 signature method for SignedXml: an RSA key, a SHA-256 digest and
    /// PKCS #1 v1.5 signatures.
    /// </summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA256SignatureDescription()
        {
            // These names only describe the algorithms, because the overrides below build the
            // formatter and deformatter directly instead of creating them by name.
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            // CreateDigest is not overridden, so the base class builds the SHA-256 hash object
            // from this name.
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(key);
            // Without a hash algorithm set, VerifySignature throws because it cannot build the
            // PKCS #1 encoding to compare; the formatter below needs the same call before
            // CreateSignature.
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(key);
            formatter.SetHashAlgorithm("SHA256");
            return formatter;
        }
    }
}
