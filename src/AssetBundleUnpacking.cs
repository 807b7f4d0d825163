/*
 * Decompresses gzip files on worker threads through ThreadedJob. AssetBundleFileUnpacker streams
 * the output into a ".tmp" file beside the target, then swaps it into place. Failures are stored
 * in Exception rather than thrown, and the temp file is removed. AssetBundleUnpacker instead fills
 * an in-memory buffer of the expected size. It signals a size mismatch by setting DecompressedData
 * to null.
 */
using System;
using System.IO;
using BestHTTP.Decompression.Zlib;
using UnityEngine;

public class AssetBundleFileUnpacker : ThreadedJob
{
    public AssetBundleFileUnpacker(string inputPath, string outputPath, int outputSize)
    {
        this.inputPath = inputPath;
        this.outputPath = outputPath;
        this.outputSize = outputSize;
    }

    public Exception Exception { get; private set; }

    /// <summary>
    /// Fraction of the expected output written so far, e.g. 2048 of 8192 bytes gives 0.25. It is 0
    /// when outputSize is not positive.
    /// </summary>
    public float Progress
    {
        get
        {
            if (outputSize > 0)
                return (float) totalRead/outputSize;
            return 0;
        }
    }

    protected override void OnStarted()
    {
        var path = GetTempPath();

        using (var outFile = File.Create(path))
        {
            // Creates the temp file and pre-sizes it to the expected output length.
            outFile.SetLength(outputSize);
        }
    }

    protected override void ThreadFunction()
    {
        totalRead = 0;
        var path = GetTempPath();
        try
        {
            // OpenWrite does not truncate, so the data overwrites the pre-sized file from its
            // start. The last pass of the loop writes zero bytes.
            using (var gz = new GZipStream(File.OpenRead(inputPath), CompressionMode.Decompress))
            using (var outFile = File.OpenWrite(path))
            {
                int read;
                do
                {
                    read = gz.Read(buffer, 0, buffer.Length);
                    outFile.Write(buffer, 0, read);
                    totalRead += read;
                } while (read != 0);
            }

            // File.Replace needs an existing destination, hence the branch. The null argument
            // keeps no backup of the old file.
            if (File.Exists(outputPath))
                File.Replace(path, outputPath, null);
            else
                File.Move(path, outputPath);
        }
        catch (Exception e)
        {
            Exception = e;
            try
            {
                // Removal failures are swallowed so that the original exception stays the one
                // reported.
                File.Delete(path);
            }
            catch
            {
            }
        }
    }

    private string GetTempPath()
    {
        return outputPath + ".tmp";
    }

    private readonly byte[] buffer = new byte[4096];
    private readonly string inputPath;
    private readonly string outputPath;
    private readonly int outputSize;
    private int totalRead;
}

public class AssetBundleUnpacker : ThreadedJob
{
    public AssetBundleUnpacker(string bundlePath, int size)
    {
        this.bundlePath = bundlePath;
        DecompressedData = new byte[size];
    }

    public byte[] DecompressedData { get; private set; }

    protected override void ThreadFunction()
    {
        using (var gz = new GZipStream(File.OpenRead(bundlePath), CompressionMode.Decompress))
        {
            var bytesRead = 0;
            int read;
            // Stops when the buffer is full or the stream ends, so at most size bytes are read.
            while (bytesRead < DecompressedData.Length &&
                   (read = gz.Read(DecompressedData, bytesRead, DecompressedData.Length - bytesRead)) > 0)
                bytesRead += read;
            // Output shorter than the expected size nulls the buffer to report the failure.
            if (bytesRead != DecompressedData.Length)
                DecompressedData = null;
        }
    }

    private readonly string bundlePath;
}
