using System;
using System.IO;

using Managers.Serialization;
using Managers.Serialization.Bin;

namespace DataWriter
{
    /// <summary>
    /// Writes signed data files in the managers' Bin format (EncryptionType.PrivateKey), which the
    /// game reads with UnityKeyResolver's public key. For now it writes one small sample file:
    ///
    ///     dotnet run --project tools/DataWriter -- PATH
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DataWriter PATH");
                return 2;
            }

            string path = args[0];
            Write(path, WriteSample);
            Check(path);
            Console.WriteLine("wrote {0} ({1} bytes)", path, new FileInfo(path).Length);
            return 0;
        }

        /// <summary>
        /// Writes one PrivateKey file: body writes the content (for a manager's bundled defaults,
        /// the "manager" header field with the manager's type name, then its Serialize fields),
        /// and the file is signed with the project's private key. The file is written next to
        /// path first and moved over it only when complete.
        /// </summary>
        public static void Write(string path, Action<Serializer> body)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);

            string temp = path + ".tmp";
            using (BinSerializer serializer = new BinSerializer(new PrivateKeyResolver(), BinHeader.EncryptionType.PrivateKey, File.Open(temp, FileMode.Create, FileAccess.Write)))
            {
                body(serializer);
                serializer.Finish();
            }
            File.Move(temp, path, true);
        }

        private static void WriteSample(Serializer serializer)
        {
            serializer.WriteStartField("manager");
            serializer.Write("Sample");
            serializer.WriteEndField();

            serializer.WriteStartField("written");
            serializer.Write(DateTime.UtcNow);
            serializer.WriteEndField();

            serializer.WriteStartField("values");
            serializer.WriteStartContainer(3);
            for (int i = 1; i <= 3; i++)
            {
                serializer.WriteStartElement();
                serializer.Write(i * 100);
                serializer.WriteEndElement();
            }
            serializer.WriteEndContainer();
            serializer.WriteEndField();
        }

        /// <summary>
        /// Reads the file back as the game would (signature checked with the public half).
        /// </summary>
        private static void Check(string path)
        {
            using (BinDeserializer deserializer = new BinDeserializer(new PrivateKeyResolver(), BinHeader.EncryptionType.PrivateKey, File.OpenRead(path)))
            {
                if (!deserializer.EnterField("manager"))
                    throw new InvalidDataException("The written file has no manager field.");
                string name;
                deserializer.Read(out name);
                deserializer.ExitField();
                deserializer.Finish();
            }
        }
    }
}
