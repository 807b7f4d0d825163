using System.Security.Cryptography;

namespace Managers.Serialization.Bin
{
    /// <summary>
    /// Supplies the keys of the Bin save format. A writer of IVPassphrase files asks for fresh
    /// random bytes (the IV and passphrase stored in the file's header); a writer of PrivateKey
    /// files asks for the private key and the key type stored in the header; a reader of
    /// PrivateKey files asks for the public key of that type.
    /// </summary>
    public interface IBinKeyResolver
    {
        RSACryptoServiceProvider GetPublicKey(byte type);

        byte[] GenerateIVPassphrase(int size);

        RSACryptoServiceProvider GetPrivateKey(out byte type);

        byte[] GetPublicKeyBytes(byte type);
    }
}
