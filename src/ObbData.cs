/*
 * Describes one OBB expansion file by name, version, byte size, content hash and whether it may be
 * downloaded. It is built either from a file on disk or from a parsed JSON dictionary. Verify
 * checks a file against the stored size and hash, and Mount passes the file's full path to the
 * Android player object through a Java call.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ObbData
{
    public ObbData() {}

    public ObbData(string filePath, int version) {
        var fileInfo = new FileInfo(filePath);

        fileName = fileInfo.Name;
        this.version = version;
        size = (int)fileInfo.Length;
        fileHash = Utils.CalculateFileHash(filePath);

        // the main.* obb cannot be downloaded since it is inside the apk
        downloadable = !fileInfo.Name.StartsWith("main.");
    }

    public void Mount(string obbPath) {
        MountObb(Path.Combine(obbPath, fileName));
    }

    public bool Verify(string obbPath) {
        return Verify(new FileInfo(Path.Combine(obbPath, fileName)));
    }

    public bool Verify(FileInfo obbFileInfo) {
        return VerifyObb(obbFileInfo, size, fileHash);
    }

    /// <summary>
    /// Expects the keys version, size, hash and downloadable; the hash is stored as a Base64 string
    /// and decoded to bytes here.
    /// </summary>
    public static ObbData FromJsonDict(string fileName, Dictionary<string, object> dict) {
        return new ObbData() {
            fileName = fileName,
            version = Convert.ToInt32(dict["version"]),
            size = Convert.ToInt32(dict["size"]),
            fileHash = Convert.FromBase64String((string)dict["hash"]),
            downloadable = (bool)dict["downloadable"]
        };
    }

    public static void MountObb(string obbFile) {
        using (var jc = new AndroidJavaClass("com.obvodor.gamespack.GameActivity")) {
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("sUnityPlayer");
            MountObb(obbFile, activity);
        }
    }

    public static void MountObb(string obbFile, AndroidJavaObject unityPlayer) {
        unityPlayer.Call("nativeFile", obbFile);
    }

    public static bool VerifyObb(FileInfo obbFileInfo, int size, byte[] fileHash) {
        // The hash is computed only when the file exists and its length matches, because && stops
        // at the first false test; the version is not compared.
        if (obbFileInfo.Exists &&
            obbFileInfo.Length == size &&
            Enumerable.SequenceEqual(fileHash, Utils.CalculateFileHash(obbFileInfo.FullName))
           )
        {
            return true;
        }
        return false;
    }

    public string fileName;
    public int version;
    public int size;
    public byte[] fileHash;
    public bool downloadable;
}
