/*
 * Reads the stream into a byte array, parses the header and sends the rest to one of two readers
 * chosen by the encryption type. Each reader checks the bytes up to a recorded position against a
 * checksum or a signature. Only then does the decoded tree go to the base Deserializer through
 * SetEncodedTree. After that the stream is kept only so Dispose can close it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Managers.Serialization.Bin
{
    /// <summary>
    /// Reads a Bin file (see BinFormat) from a stream, which it owns and closes on Dispose. The
    /// whole file is read, checked and decoded in the constructor: a file of another encryption
    /// type than expected, a damaged or truncated file, a bad checksum or signature all throw
    /// IOException there, which is what the managers' corrupted-save paths catch.
    /// </summary>
    public class BinDeserializer : Deserializer
    {
        /// <summary>
        /// Set to null by Dispose, so a second Dispose does nothing.
        /// </summary>
        private Stream stream;

        public BinDeserializer(IBinKeyResolver resolver, BinHeader.EncryptionType expected, Stream stream)
        {
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            if (stream == null)
                throw new ArgumentNullException("stream");
            // If the constructor throws, the caller gets no instance to dispose, so closing the
            // stream is then up to whoever opened it.
            this.stream = stream;

            byte[] file;
            using (MemoryStream buffer = new MemoryStream())
            {
                // CopyTo reads from the stream's current position to its end. The whole file is
                // needed in memory because the checksum and the signature are computed over a
                // prefix of this array.
                stream.CopyTo(buffer);
                file = buffer.ToArray();
            }

            SetEncodedTree(ReadTree(resolver, expected, file));
        }

        private static byte[] ReadTree(IBinKeyResolver resolver, BinHeader.EncryptionType expected, byte[] file)
        {
            try
            {
                using (MemoryStream input = new MemoryStream(file, false))
                using (BinaryReader reader = new BinaryReader(input))
                {
                    BinHeader header = BinHeader.Read(reader, expected);
                    // BinHeader.Read has already rejected any type other than expected, so the
                    // PrivateKey reader handles every case that is not IVPassphrase.
                    byte[] tree = header.Encryption == BinHeader.EncryptionType.IVPassphrase ? ReadIVPassphrase(reader, header, file) : ReadPrivateKey(reader, header, resolver, file);
                    // The checksum and the signature cover only a prefix, so a valid file with
                    // even one byte appended is rejected here.
                    if (input.Position != input.Length)
                        throw new IOException("Trailing bytes after the Bin file.");
                    return tree;
                }
            }
            catch (EndOfStreamException e)
            {
                // BinaryReader throws EndOfStreamException when ReadByte or ReadInt32 runs out of
                // bytes. The IOExceptions thrown by ReadExactly and ReadLength pass through
                // unwrapped.
                throw new IOException("The Bin file is truncated.", e);
            }
            catch (CryptographicException e)
            {
                // Covers bad padding from DecryptCbc and errors from the key resolver or from RSA.
                throw new IOException("The Bin file cannot be decrypted or checked.", e);
            }
        }

        private static byte[] ReadIVPassphrase(BinaryReader reader, BinHeader header, byte[] file)
        {
            if (header.KeyType != BinFormat.NoKeyType)
                throw new IOException("Unexpected key type in an IVPassphrase file.");

            // The size bytes must equal the fixed sizes, 16 for the IV and 32 for the passphrase,
            // since the reader allocates nothing from them.
            if (reader.ReadByte() != BinFormat.IVSize)
                throw new IOException("Invalid IV size.");
            byte[] iv = BinFormat.ReadExactly(reader, BinFormat.IVSize);
            if (reader.ReadByte() != BinFormat.PassphraseSize)
                throw new IOException("Invalid passphrase size.");
            byte[] passphrase = BinFormat.ReadExactly(reader, BinFormat.PassphraseSize);
            // ReadLength rejects a negative length or one longer than the bytes that remain, so a
            // damaged length cannot cause a huge read.
            byte[] cipher = BinFormat.ReadExactly(reader, BinFormat.ReadLength(reader));

            // With a 48-byte ciphertext, this is 7 (header) + 17 + 33 + 4 + 48 = 109. The checksum
            // covers bytes 0 to 108, and the file must total 141 bytes.
            int checkedLength = (int)reader.BaseStream.Position;
            byte[] checksum = BinFormat.ReadExactly(reader, BinFormat.ChecksumSize);
            byte[] expected = BinFormat.Checksum(file, checkedLength);
            // The checksum is checked before decryption, so a damaged ciphertext is reported as
            // damage rather than as a padding error.
            if (!CryptographicOperations.FixedTimeEquals(checksum, expected))
                throw new IOException("The Bin file's checksum does not match: the file is damaged.");

            using (Aes aes = BinFormat.CreateAes(passphrase))
            {
                return aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7);
            }
        }

        private static byte[] ReadPrivateKey(BinaryReader reader, BinHeader header, IBinKeyResolver resolver, byte[] file)
        {
            // The tree is stored unencrypted, and only the signature below protects it.
            byte[] tree = BinFormat.ReadExactly(reader, BinFormat.ReadLength(reader));
            // With a 100-byte tree, 7 + 4 + 100 = 111 bytes are signed.
            int signedLength = (int)reader.BaseStream.Position;
            byte[] signature = BinFormat.ReadExactly(reader, BinFormat.ReadLength(reader));

            // An unknown key type makes the resolver throw CryptographicException, which
            // ReadTree turns into IOException.
            using (RSACryptoServiceProvider key = resolver.GetPublicKey(header.KeyType))
            {
                // A 2048-bit key needs a signature of exactly 256 bytes.
                if (signature.Length != key.KeySize / 8)
                    throw new IOException("The Bin file's signature has the wrong size.");
                // VerifyData hashes file[0..signedLength) with SHA-256 and checks it against the
                // public key for the header's key type.
                if (!key.VerifyData(file, 0, signedLength, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    throw new IOException("The Bin file's signature does not match: the file is damaged or was not made by the project's writer.");
            }
            return tree;
        }

        public override void Dispose()
        {
            if (stream != null)
            {
                // Closes the stream that was passed to the constructor.
                stream.Dispose();
                stream = null;
            }
        }
    }
}
