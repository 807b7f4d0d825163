/*
 * Builds the complete file in memory and only then writes it to the stream, in one Write followed
 * by Flush. WriteEncodedTree chooses the builder from the encryption type set at construction. The
 * IVPassphrase builder encrypts the tree and appends a SHA-256 checksum. The PrivateKey builder
 * stores the tree as it is and appends an RSA signature. Each writes the header, the length
 * prefixes and the fixed sizes that BinDeserializer checks.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Managers.Serialization.Bin
{
    /// <summary>
    /// Writes the tree in the Bin format (see BinFormat) to a stream, which it owns and closes on
    /// Dispose. Nothing reaches the stream before Finish.
    /// </summary>
    public class BinSerializer : Serializer
    {
        /// <summary>
        /// Supplies the random IV and passphrase for IVPassphrase files, and the private key with
        /// its key type byte for PrivateKey files.
        /// </summary>
        private readonly IBinKeyResolver resolver;
        private readonly BinHeader.EncryptionType encryption;
        private Stream stream;

        public BinSerializer(IBinKeyResolver resolver, BinHeader.EncryptionType encryption, Stream stream)
        {
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            if (stream == null)
                throw new ArgumentNullException("stream");
            // A cast value such as (EncryptionType)0 is rejected here, before any tree is written.
            if (encryption != BinHeader.EncryptionType.PrivateKey && encryption != BinHeader.EncryptionType.IVPassphrase)
                throw new ArgumentOutOfRangeException("encryption");

            this.resolver = resolver;
            this.encryption = encryption;
            this.stream = stream;
        }

        protected override void WriteEncodedTree(byte[] tree)
        {
            // After Dispose the stream is null, so a later write throws instead of failing on a
            // closed stream.
            if (stream == null)
                throw new ObjectDisposedException(GetType().Name);

            // Encryption or signing can fail while the file is being built, and the stream is
            // untouched until that work succeeds.
            byte[] file = encryption == BinHeader.EncryptionType.IVPassphrase ? WriteIVPassphrase(tree) : WritePrivateKey(tree);
            stream.Write(file, 0, file.Length);
            stream.Flush();
        }

        private byte[] WriteIVPassphrase(byte[] tree)
        {
            byte[] iv = resolver.GenerateIVPassphrase(BinFormat.IVSize);
            byte[] passphrase = resolver.GenerateIVPassphrase(BinFormat.PassphraseSize);
            // The header stores the sizes as single bytes, and the reader accepts only 16 and 32,
            // so any other size would make a file that cannot be read back.
            if (iv == null || iv.Length != BinFormat.IVSize || passphrase == null || passphrase.Length != BinFormat.PassphraseSize)
                throw new InvalidOperationException("The key resolver gave an IV or passphrase of the wrong size.");

            byte[] cipher;
            using (Aes aes = BinFormat.CreateAes(passphrase))
            {
                // PKCS7 always pads: a 100-byte tree becomes 112 bytes, and a 96-byte tree also
                // becomes 112 because a full block is added.
                cipher = aes.EncryptCbc(tree, iv, PaddingMode.PKCS7);
            }

            using (MemoryStream buffer = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(buffer))
                {
                    // The reader requires NoKeyType in IVPassphrase files.
                    new BinHeader(encryption, BinFormat.NoKeyType).Write(writer);
                    writer.Write((byte)iv.Length);
                    writer.Write(iv);
                    writer.Write((byte)passphrase.Length);
                    writer.Write(passphrase);
                    writer.Write(cipher.Length);
                    writer.Write(cipher);
                    // The flush makes the buffer hold every byte before it is hashed.
                    writer.Flush();

                    byte[] data = buffer.ToArray();
                    // The checksum covers every byte from the header through the ciphertext and is
                    // appended after them.
                    writer.Write(BinFormat.Checksum(data, data.Length));
                }
                // MemoryStream.ToArray still works after the writer's Dispose has closed the
                // buffer.
                return buffer.ToArray();
            }
        }

        private byte[] WritePrivateKey(byte[] tree)
        {
            byte keyType;
            // The key type goes into the header so the reader can ask the resolver for the
            // matching public key.
            using (RSACryptoServiceProvider key = resolver.GetPrivateKey(out keyType))
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(buffer))
                    {
                        new BinHeader(encryption, keyType).Write(writer);
                        writer.Write(tree.Length);
                        writer.Write(tree);
                        writer.Flush();

                        // The signature covers the header, the tree length and the tree. Its
                        // length is written first so the reader can compare it with the key size.
                        byte[] signature = key.SignData(buffer.ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                        writer.Write(signature.Length);
                        writer.Write(signature);
                    }
                    return buffer.ToArray();
                }
            }
        }

        public override void Dispose()
        {
            if (stream != null)
            {
                // Closes the stream that was passed to the constructor. A second Dispose does
                // nothing.
                stream.Dispose();
                stream = null;
            }
        }
    }
}
