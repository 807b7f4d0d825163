using System.IO;
using System.Security.Cryptography;

namespace Managers.Serialization.Bin
{
    /// <summary>
    /// The layout after the header, shared by BinSerializer and BinDeserializer.
    ///
    /// IVPassphrase: IV length (1 byte, 16), IV, passphrase length (1 byte, 32), passphrase,
    /// ciphertext length (int32), the encoded tree encrypted with AES-256-CBC (PKCS7 padding,
    /// passphrase as key), then the SHA-256 of every byte before it.
    ///
    /// PrivateKey: tree length (int32), the encoded tree, signature length (int32), then the RSA
    /// PKCS#1 v1.5 SHA-256 signature of every byte before it.
    ///
    /// Nothing may follow. Integers are little-endian.
    /// </summary>
    internal static class BinFormat
    {
        public const int IVSize = 16;

        public const int PassphraseSize = 32;

        public const int ChecksumSize = 32;

        /// <summary>
        /// The key type byte of IVPassphrase files, which use no key from the resolver.
        /// </summary>
        public const byte NoKeyType = 0;

        public static byte[] Checksum(byte[] data, int count)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(data, 0, count);
            }
        }

        public static Aes CreateAes(byte[] passphrase)
        {
            Aes aes = Aes.Create();
            aes.KeySize = PassphraseSize * 8;
            aes.Key = passphrase;
            return aes;
        }

        public static int ReadLength(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new IOException("Invalid length in a Bin file.");
            return length;
        }

        public static byte[] ReadExactly(BinaryReader reader, int count)
        {
            byte[] data = reader.ReadBytes(count);
            if (data.Length != count)
                throw new IOException("The Bin file is truncated.");
            return data;
        }
    }
}
