/*
 * Defines the kinds of node in the save tree, the node type that Serializer builds and
 * Deserializer walks, and the byte codec between tree and bytes. A Serializer creates nodes with
 * Group, Field and Leaf and passes its root to Encode; a Deserializer gets a fresh Root group from
 * Decode and walks its Children. Encode writes only the root's children, and Decode wraps what it
 * reads in a new Root node. Decode checks nesting depth, counts, presence markers and which kinds
 * may sit under which parent, and reports truncated, malformed or invalid data as IOException
 * before the tree is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Managers.Serialization
{
    /// <summary>
    /// What a node of the save tree is. Values are leaves; the others hold child nodes. The
    /// numbers are written into saves, so they must never change.
    /// </summary>
    internal enum NodeKind : byte
    {
        /// <summary>
        /// Root is never written as a node, so a 0x00 kind byte inside the data is rejected by
        /// ReadNode as an unknown kind.
        /// </summary>
        Root = 0x00,

        /// <summary>
        /// Bool through Bytes must stay one contiguous range, because IsValueKind tests membership
        /// with two comparisons.
        /// </summary>
        Bool = 0x01,
        Int32 = 0x02,
        UInt32 = 0x03,
        Int64 = 0x04,
        UInt64 = 0x05,
        Single = 0x06,
        Double = 0x07,
        String = 0x08,
        DateTime = 0x09,
        TimeSpan = 0x0A,
        Bytes = 0x0B,

        /// <summary>
        /// Bytes 0x0C to 0x1F and anything past 0x27 are not kinds; ReadNode rejects them as
        /// unknown.
        /// </summary>
        Field = 0x20,
        Object = 0x21,
        Container = 0x22,
        Element = 0x23,
        Dictionary = 0x24,
        DictionaryEntry = 0x25,
        DictionaryKey = 0x26,
        DictionaryValue = 0x27,
    }

    /// <summary>
    /// One node of the tree that a Serializer builds and a Deserializer walks: a typed value, or a
    /// group (root, field, object, container, element, dictionary, entry, key, value) with
    /// children. A field also has a name and optional string parameters.
    /// </summary>
    internal sealed class SerializationNode
    {
        public readonly NodeKind Kind;
        public readonly string Name;
        /// <summary>
        /// Null when the field has no parameters. Decode leaves it null for a zero count, so a
        /// field written with WriteStartFieldWithParams but no parameters comes back with null here
        /// rather than an empty list; GetParam treats both the same.
        /// </summary>
        public List<KeyValuePair<string, string>> Params;
        /// <summary>
        /// Null for leaves. WriteChildren and ReadChildren are only reached for group kinds, since
        /// every value case in WriteNode and ReadNode returns first.
        /// </summary>
        public readonly List<SerializationNode> Children;
        /// <summary>
        /// The boxed value of a leaf; null for groups and for a null string or byte array.
        /// </summary>
        public readonly object Value;

        // Writer only: the count given to WriteStartContainer / WriteStartDictionary.
        public int DeclaredCount;

        /// <summary>
        /// The group flag alone decides whether Children exists.
        /// </summary>
        private SerializationNode(NodeKind kind, string name, object value, bool group)
        {
            Kind = kind;
            Name = name;
            Value = value;
            if (group)
                Children = new List<SerializationNode>();
        }

        public static SerializationNode Group(NodeKind kind)
        {
            return new SerializationNode(kind, null, null, true);
        }

        public static SerializationNode Field(string name)
        {
            return new SerializationNode(NodeKind.Field, name, null, true);
        }

        public static SerializationNode Leaf(NodeKind kind, object value)
        {
            return new SerializationNode(kind, null, value, false);
        }

        /// <summary>
        /// Serializer's StartContent uses this to decide whether the new node is pushed as open;
        /// values are never opened.
        /// </summary>
        public bool IsValue
        {
            get { return IsValueKind(Kind); }
        }

        public static bool IsValueKind(NodeKind kind)
        {
            return kind >= NodeKind.Bool && kind <= NodeKind.Bytes;
        }

        /// <summary>
        /// Kinds whose children are free content: fields, values, objects, containers and
        /// dictionaries.
        /// </summary>
        public static bool HoldsContent(NodeKind kind)
        {
            // Element, DictionaryKey and DictionaryValue hold free content like an object, so an
            // element or a key can be a plain value, an object, a field or a nested container.
            // Container, Dictionary and DictionaryEntry are absent because they hold only fixed
            // child kinds, checked by Allowed.
            switch (kind)
            {
                case NodeKind.Root:
                case NodeKind.Field:
                case NodeKind.Object:
                case NodeKind.Element:
                case NodeKind.DictionaryKey:
                case NodeKind.DictionaryValue:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Kinds that may stand as an item inside free content.
        /// </summary>
        public static bool IsContentItem(NodeKind kind)
        {
            // Root, Element and the three dictionary-entry kinds are excluded, so they can only
            // appear where Allowed places them.
            return IsValueKind(kind) || kind == NodeKind.Field || kind == NodeKind.Object || kind == NodeKind.Container || kind == NodeKind.Dictionary;
        }

        /// <summary>
        /// Linear search; with duplicate keys the first one wins. A parameter stored with a null
        /// value gives the same null as a missing one.
        /// </summary>
        public string GetParam(string name)
        {
            if (Params != null)
            {
                foreach (KeyValuePair<string, string> pair in Params)
                {
                    if (pair.Key == name)
                        return pair.Value;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Turns a tree into bytes and back. Every node is a kind byte followed by its data: a value
    /// its payload, a field its name, parameters and children, any other group its children. Counts
    /// and string lengths are 7-bit encoded; strings are UTF-8 with a presence byte so null
    /// survives.
    /// </summary>
    internal static class SerializationCodec
    {
        /// <summary>
        /// Bounds the recursion between ReadChildren and ReadNode. A top-level group reads its
        /// children at depth 1, its nested group at 2, and so on; a group nested 257 deep throws
        /// before its count is read.
        /// </summary>
        private const int MaxDepth = 256;

        /// <summary>
        /// No byte order mark, and invalid bytes throw instead of being replaced; the throw is an
        /// ArgumentException, which Decode turns into IOException.
        /// </summary>
        private static readonly UTF8Encoding Utf8 = new UTF8Encoding(false, true);

        public static byte[] Encode(SerializationNode root)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // leaveOpen keeps the stream open when the writer is disposed, which flushes it
                // before ToArray copies the bytes.
                using (BinaryWriter writer = new BinaryWriter(stream, Utf8, true))
                {
                    // The root has no kind byte of its own, so the output begins with the count of
                    // top-level items.
                    WriteChildren(writer, root);
                }
                return stream.ToArray();
            }
        }

        public static SerializationNode Decode(byte[] data)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(data, false))
                using (BinaryReader reader = new BinaryReader(stream, Utf8))
                {
                    SerializationNode root = SerializationNode.Group(NodeKind.Root);
                    ReadChildren(reader, root, 0);
                    // The whole array must be one tree; extra bytes after the last top-level item
                    // are rejected.
                    if (stream.Position != stream.Length)
                        throw new IOException("Trailing bytes after the save tree.");
                    return root;
                }
            }
            catch (EndOfStreamException e)
            {
                // BinaryReader throws EndOfStreamException when it reads past the end, for any
                // node cut short.
                throw new IOException("The save tree is truncated.", e);
            }
            catch (FormatException e)
            {
                // Read7BitEncodedInt throws FormatException for an encoding longer than five
                // bytes.
                throw new IOException("The save tree is malformed.", e);
            }
            catch (ArgumentException e)
            {
                // Invalid UTF-8 in a string, or an out-of-range DateTime.
                throw new IOException("The save tree holds an invalid value.", e);
            }
        }

        private static void WriteChildren(BinaryWriter writer, SerializationNode node)
        {
            // A count comes first, then each child in order, so the reader knows how many nodes to
            // read.
            writer.Write7BitEncodedInt(node.Children.Count);
            foreach (SerializationNode child in node.Children)
                WriteNode(writer, child);
        }

        private static void WriteNode(BinaryWriter writer, SerializationNode node)
        {
            // Every node starts with its kind byte; the case below writes only the data that
            // follows it.
            writer.Write((byte)node.Kind);
            switch (node.Kind)
            {
                case NodeKind.Bool:
                    writer.Write((bool)node.Value);
                    return;
                case NodeKind.Int32:
                    writer.Write((int)node.Value);
                    return;
                case NodeKind.UInt32:
                    writer.Write((uint)node.Value);
                    return;
                case NodeKind.Int64:
                    writer.Write((long)node.Value);
                    return;
                case NodeKind.UInt64:
                    writer.Write((ulong)node.Value);
                    return;
                case NodeKind.Single:
                    writer.Write((float)node.Value);
                    return;
                case NodeKind.Double:
                    writer.Write((double)node.Value);
                    return;
                case NodeKind.String:
                    WriteString(writer, (string)node.Value);
                    return;
                case NodeKind.DateTime:
                    // Ticks as eight bytes plus the Kind as one byte (Unspecified 0, Utc 1, Local
                    // 2), so Decode can restore the Kind without converting.
                    DateTime date = (DateTime)node.Value;
                    writer.Write(date.Ticks);
                    writer.Write((byte)date.Kind);
                    return;
                case NodeKind.TimeSpan:
                    writer.Write(((TimeSpan)node.Value).Ticks);
                    return;
                case NodeKind.Bytes:
                    byte[] bytes = (byte[])node.Value;
                    // Presence byte 0 for null; otherwise 1, a 7-bit length and the bytes. For
                    // example, { 0xAB, 0xCD } is written as 0B 01 02 AB CD.
                    if (bytes == null)
                    {
                        writer.Write((byte)0);
                    }
                    else
                    {
                        writer.Write((byte)1);
                        writer.Write7BitEncodedInt(bytes.Length);
                        writer.Write(bytes);
                    }
                    return;
                case NodeKind.Field:
                    // A field is its name, its parameter count, each key and value as strings,
                    // then its children as any group.
                    WriteString(writer, node.Name);
                    // Null Params writes a count of 0, the same as an empty list.
                    int paramCount = node.Params == null ? 0 : node.Params.Count;
                    writer.Write7BitEncodedInt(paramCount);
                    for (int i = 0; i < paramCount; i++)
                    {
                        WriteString(writer, node.Params[i].Key);
                        WriteString(writer, node.Params[i].Value);
                    }
                    WriteChildren(writer, node);
                    return;
                default:
                    WriteChildren(writer, node);
                    return;
            }
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            // BinaryWriter.Write(string) adds its own 7-bit UTF-8 byte length after the presence
            // byte, so "ab" becomes 01 02 61 62 and null becomes a single 00.
            if (value == null)
            {
                writer.Write((byte)0);
            }
            else
            {
                writer.Write((byte)1);
                writer.Write(value);
            }
        }

        private static void ReadChildren(BinaryReader reader, SerializationNode node, int depth)
        {
            // Checked before the count is read, so even an empty group past the limit fails.
            if (depth > MaxDepth)
                throw new IOException("The save tree is nested too deeply.");

            int count = ReadCount(reader);
            for (int i = 0; i < count; i++)
            {
                SerializationNode child = ReadNode(reader, depth + 1);
                // The child's index is passed so that Allowed can demand the key first and the
                // value second inside an entry.
                if (!Allowed(node.Kind, child.Kind, i))
                    throw new IOException(string.Format("A {0} node cannot hold a {1} node.", node.Kind, child.Kind));
                node.Children.Add(child);
            }

            // With the index check in Allowed, an entry then holds exactly a key at 0 and a value
            // at 1; Deserializer's EnterDictionaryKey and EnterDictionaryValue index Children[0]
            // and [1] directly and rely on this.
            if (node.Kind == NodeKind.DictionaryEntry && count != 2)
                throw new IOException("A dictionary entry must hold a key and a value.");
        }

        /// <summary>
        /// Decides which kinds may sit under which parent; any pairing not listed here is refused.
        /// </summary>
        private static bool Allowed(NodeKind parent, NodeKind child, int index)
        {
            if (SerializationNode.HoldsContent(parent))
                return SerializationNode.IsContentItem(child);
            if (parent == NodeKind.Container)
                return child == NodeKind.Element;
            if (parent == NodeKind.Dictionary)
                return child == NodeKind.DictionaryEntry;
            if (parent == NodeKind.DictionaryEntry)
                return (index == 0 && child == NodeKind.DictionaryKey) || (index == 1 && child == NodeKind.DictionaryValue);
            return false;
        }

        private static SerializationNode ReadNode(BinaryReader reader, int depth)
        {
            // Any byte is cast; bytes that are not kinds fall to the default case.
            NodeKind kind = (NodeKind)reader.ReadByte();
            switch (kind)
            {
                case NodeKind.Bool:
                    byte b = reader.ReadByte();
                    // Only 0 and 1 are accepted, so the decoded bool has a single encoding.
                    if (b > 1)
                        throw new IOException("Invalid bool value.");
                    return SerializationNode.Leaf(kind, b == 1);
                case NodeKind.Int32:
                    return SerializationNode.Leaf(kind, reader.ReadInt32());
                case NodeKind.UInt32:
                    return SerializationNode.Leaf(kind, reader.ReadUInt32());
                case NodeKind.Int64:
                    return SerializationNode.Leaf(kind, reader.ReadInt64());
                case NodeKind.UInt64:
                    return SerializationNode.Leaf(kind, reader.ReadUInt64());
                case NodeKind.Single:
                    return SerializationNode.Leaf(kind, reader.ReadSingle());
                case NodeKind.Double:
                    return SerializationNode.Leaf(kind, reader.ReadDouble());
                case NodeKind.String:
                    return SerializationNode.Leaf(kind, ReadString(reader));
                case NodeKind.DateTime:
                    long ticks = reader.ReadInt64();
                    byte dateKind = reader.ReadByte();
                    // Kinds above Local (2) are refused; ticks outside the DateTime range make the
                    // constructor throw ArgumentOutOfRangeException, which Decode reports as an
                    // invalid value.
                    if (dateKind > (byte)DateTimeKind.Local)
                        throw new IOException("Invalid DateTime kind.");
                    return SerializationNode.Leaf(kind, new DateTime(ticks, (DateTimeKind)dateKind));
                case NodeKind.TimeSpan:
                    // Any long is a valid TimeSpan, so no check is needed.
                    return SerializationNode.Leaf(kind, new TimeSpan(reader.ReadInt64()));
                case NodeKind.Bytes:
                    byte present = reader.ReadByte();
                    if (present == 0)
                        return SerializationNode.Leaf(kind, null);
                    if (present != 1)
                        throw new IOException("Invalid byte array marker.");
                    // ReadCount bounds the length by the bytes left in the stream before anything
                    // is allocated.
                    int length = ReadCount(reader);
                    byte[] bytes = reader.ReadBytes(length);
                    // ReadBytes returns a shorter array at the end of the stream instead of
                    // throwing, so the shortfall is turned into the truncation error here.
                    if (bytes.Length != length)
                        throw new EndOfStreamException();
                    return SerializationNode.Leaf(kind, bytes);
                case NodeKind.Field:
                    string name = ReadString(reader);
                    // Deserializer finds fields by name, and Serializer refuses null names, so a
                    // nameless field means damaged data.
                    if (name == null)
                        throw new IOException("A field has no name.");
                    SerializationNode field = SerializationNode.Field(name);
                    int paramCount = ReadCount(reader);
                    // Params stays null when the count is 0, matching what GetParam and Encode
                    // expect for a field without parameters.
                    if (paramCount > 0)
                    {
                        field.Params = new List<KeyValuePair<string, string>>(paramCount);
                        for (int i = 0; i < paramCount; i++)
                        {
                            string key = ReadString(reader);
                            // Keys must be present; a value may be null, as WriteFieldParam
                            // allows.
                            if (key == null)
                                throw new IOException("A field parameter has no name.");
                            field.Params.Add(new KeyValuePair<string, string>(key, ReadString(reader)));
                        }
                    }
                    // The same depth is passed on, since ReadChildren already gave this node depth
                    // + 1.
                    ReadChildren(reader, field, depth);
                    return field;
                case NodeKind.Object:
                case NodeKind.Container:
                case NodeKind.Element:
                case NodeKind.Dictionary:
                case NodeKind.DictionaryEntry:
                case NodeKind.DictionaryKey:
                case NodeKind.DictionaryValue:
                    SerializationNode group = SerializationNode.Group(kind);
                    ReadChildren(reader, group, depth);
                    return group;
                default:
                    // Reached by Root, by the unused gaps and by bytes above 0x27.
                    throw new IOException(string.Format("Unknown node kind 0x{0:X2}.", (byte)kind));
            }
        }

        private static string ReadString(BinaryReader reader)
        {
            // Same marker as the writer: 0 for null, 1 for a string; any other byte is corrupt.
            byte present = reader.ReadByte();
            if (present == 0)
                return null;
            if (present != 1)
                throw new IOException("Invalid string marker.");
            return reader.ReadString();
        }

        private static int ReadCount(BinaryReader reader)
        {
            // A five-byte encoding can give a negative number, so both ends are checked. With 3
            // bytes left, a count of 4 is refused even though each child needs at least one byte.
            int count = reader.Read7BitEncodedInt();
            // Every child takes at least one byte, so a count beyond what is left is corrupt (and
            // would otherwise make the reader allocate without bound).
            if (count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new IOException("Invalid count in the save tree.");
            return count;
        }
    }
}
