// Stand-in for the maker's KsSecurity signing library, which no registry serves: SHA1withRSA
// (PKCS#1 v1.5) signing and verifying, handed on to BouncyCastle.
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace KsSecurity
{
    public static class RSA
    {
        public enum Classifty { RSA }

        public static Classifty securityType;

        /// <summary>
        /// Signs the UTF-8 bytes of content with a base64 PKCS#8 private key; returns the signature in base64.
        /// </summary>
        public static string SHA1WithRSA(string content, string privateKey)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(true, PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey)));
            byte[] data = Encoding.UTF8.GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }
    }

    public static class RSAFromPkcs1
    {
        /// <summary>
        /// True when sign (base64) verifies over the UTF-8 bytes of content with a base64
        /// SubjectPublicKeyInfo key; line breaks inside the key are allowed.
        /// </summary>
        public static bool SHA1WithVerify(string content, string sign, string publicKey)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(false, PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey)));
            byte[] data = Encoding.UTF8.GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(Convert.FromBase64String(sign));
        }
    }
}
