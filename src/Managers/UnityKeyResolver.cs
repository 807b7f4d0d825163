using Org.BouncyCastle.Crypto.Prng;
using System.Security.Cryptography;

namespace Managers {
    public class UnityKeyResolver : Managers.Serialization.Bin.IBinKeyResolver {
        private string manager;

        private string field;

        public UnityKeyResolver(string manager, string field = null) {
            this.manager = manager;
            this.field = field;
            // Null becomes an empty string so field is never null.
            if (this.field == null) {
                this.field = string.Empty;
            }
        }

        public RSACryptoServiceProvider GetPublicKey(byte type) {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            RSAParameters keyInfo = new RSAParameters();
            keyInfo.Modulus = GetPublicKeyBytes(type);
            // The public exponent is the single byte 37, so a key only matches if the private side
            // used that exponent.
            keyInfo.Exponent = new byte[] { 37 };
            provider.ImportParameters(keyInfo);
            return provider;
        }

        public byte[] GenerateIVPassphrase(int size) {
            // NextBytes throws when size is negative; zero returns an empty array.
            CryptoApiRandomGenerator rnd = new CryptoApiRandomGenerator();
            byte[] data = new byte[size];
            rnd.NextBytes(data);
            return data;
        }

        public RSACryptoServiceProvider GetPrivateKey(out byte type) {
            // Always throws, so a private key is never handed out.
            throw new CryptographicException();
        }

        public byte[] GetPublicKeyBytes(byte type) {
            // Only key type 0x7F has a modulus; every other type throws, and so does GetPublicKey,
            // since it builds its modulus from this method.
            if (type == 0x7F) {
                return new byte[] {
                    0 // public key modulus placeholder
                };
            }

            throw new CryptographicException();
        }
    }
}
