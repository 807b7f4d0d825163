using System.IO;

namespace Managers.Serialization.Bin
{
    /// <summary>
    /// The first bytes of every Bin file: the magic "MGRB", the format version, the encryption
    /// type and the key type (the RSA key's type byte for PrivateKey files, 0 for IVPassphrase).
    /// </summary>
    public class BinHeader
    {
        /// <summary>
        /// How the body after the header is protected. The numbers are written into files.
        /// </summary>
        public enum EncryptionType : byte
        {
            /// <summary>
            /// Bundled read-only data: the body is signed with the project's private key and
            /// checked with the public key, so the game can read such files but not make them.
            /// </summary>
            PrivateKey = 1,

            /// <summary>
            /// Player saves and caches: the body is AES-encrypted with a random IV and passphrase
            /// kept in the file (obfuscation, not secrecy) and followed by a SHA-256 checksum.
            /// </summary>
            IVPassphrase = 2,
        }

        internal static readonly byte[] Magic = { (byte)'M', (byte)'G', (byte)'R', (byte)'B' };

        internal const byte FormatVersion = 1;

        internal readonly EncryptionType Encryption;

        internal readonly byte KeyType;

        internal BinHeader(EncryptionType encryption, byte keyType)
        {
            Encryption = encryption;
            KeyType = keyType;
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(Magic);
            writer.Write(FormatVersion);
            writer.Write((byte)Encryption);
            writer.Write(KeyType);
        }

        /// <summary>
        /// Reads and checks a header; throws IOException unless it is a Bin header of
        /// this format version with the expected encryption type.
        /// </summary>
        internal static BinHeader Read(BinaryReader reader, EncryptionType expected)
        {
            byte[] magic = reader.ReadBytes(Magic.Length);
            if (magic.Length != Magic.Length)
                throw new IOException("The file is too short for a header.");
            for (int i = 0; i < Magic.Length; i++)
            {
                if (magic[i] != Magic[i])
                    throw new IOException("Not a Bin file.");
            }

            byte version = reader.ReadByte();
            if (version != FormatVersion)
                throw new IOException(string.Format("Unsupported Bin format version {0}.", version));

            EncryptionType encryption = (EncryptionType)reader.ReadByte();
            if (encryption != expected)
                throw new IOException(string.Format("Expected a {0} file, found encryption type {1}.", expected, (byte)encryption));

            return new BinHeader(encryption, reader.ReadByte());
        }
    }
}
