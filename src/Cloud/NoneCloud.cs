/*
 * Acts as the cloud backend when no cloud storage is in use. Every status flag reports false,
 * Initialize accepts the callbacks and does nothing, and every other operation throws
 * NotSupportedException. Callers can read the flags and initialize it, but must not call any other
 * member.
 */
using Managers.Serialization;
using System;
using System.Security.Cryptography;

namespace Cloud
{
    public class NoneCloud : ICloudBase
    {
        /// <summary>
        /// Each of the seven flags returns a constant false, including IsError, so this backend
        /// reports neither availability nor failure.
        /// </summary>
        public bool HaveLoginAction { get { return false; } }

        public bool IsAvaible {  get { return false; } }

        public bool IsDownloaded {  get { return false; } }

        public bool IsError { get { return false; } }

        public bool IsSaveInCloud { get { return false; } }

        public bool IsValidSystem { get { return false; } }

        public bool IsWorking { get { return false; } }

        public void Disconnect()
        {
            throw new NotSupportedException();
        }

        public void DownloadFile()
        {
            throw new NotSupportedException();
        }

        public byte[] GenerateIVPassphrase(int size)
        {
            throw new NotSupportedException();
        }

        public RSACryptoServiceProvider GetPrivateKey(out byte type)
        {
            throw new NotSupportedException();
        }

        public RSACryptoServiceProvider GetPublicKey(byte type)
        {
            throw new NotSupportedException();
        }

        public byte[] GetPublicKeyBytes(byte type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only this method and the flags avoid throwing. Both callbacks are dropped, so this
        /// backend never raises a file-change or conflict notification.
        /// </summary>
        public void Initialize(OnFileChanged callback, OnConflict conflictCallback)
        {
        }

        public DateTime LastModified()
        {
            throw new NotSupportedException();
        }

        public void Login()
        {
            throw new NotSupportedException();
        }

        public Deserializer OpenRead()
        {
            throw new NotSupportedException();
        }

        public Serializer OpenSave()
        {
            throw new NotSupportedException();
        }

        public void Retry()
        {
            throw new NotSupportedException();
        }

        public void UploadFile()
        {
            throw new NotSupportedException();
        }
    }
}
