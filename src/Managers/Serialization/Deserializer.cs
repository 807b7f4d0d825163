using System;
using System.Collections.Generic;
using System.IO;

namespace Managers.Serialization
{
    /// <summary>
    /// Walks a tree written by a Serializer. The concrete format (see Bin.BinDeserializer) decodes
    /// the whole stream up front, so a damaged stream throws IOException before anything is
    /// read.
    ///
    /// Fields are found by name: EnterField returns false when the current object has no such
    /// field, and the caller then keeps its value. Fields the caller never asks for are skipped.
    /// The search starts after the last field entered at the same level and wraps around, so
    /// fields are found in any order and repeated names (several "Manager" fields) are entered
    /// one after another. Values, objects, containers and dictionaries are read in the order they
    /// were written. Reading something of another kind or type than was written throws
    /// IOException (the data is not what the reader expects, as with a damaged save); calling
    /// Enter/Exit out of order throws InvalidOperationException.
    /// </summary>
    public abstract class Deserializer : IDisposable
    {
        private sealed class Frame
        {
            public readonly SerializationNode Node;
            // Index after the last field entered here, where the next field search starts.
            public int FieldCursor;
            // Index where the next value, object, container, dictionary, element or entry is
            // looked for.
            public int ItemCursor;

            public Frame(SerializationNode node)
            {
                Node = node;
            }
        }

        private readonly Stack<Frame> frames = new Stack<Frame>();

        protected Deserializer()
        {
        }

        /// <summary>
        /// Called once by the concrete format with the encoded tree; throws IOException
        /// when the tree is malformed.
        /// </summary>
        protected void SetEncodedTree(byte[] tree)
        {
            if (frames.Count != 0)
                throw new InvalidOperationException("The tree is already set.");
            frames.Push(new Frame(SerializationCodec.Decode(tree)));
        }

        /// <summary>
        /// Checks that every Enter was matched by its Exit.
        /// </summary>
        public void Finish()
        {
            if (frames.Count != 1)
                throw new InvalidOperationException(string.Format("Finish called inside an open {0}.", Top.Node.Kind));
        }

        public virtual void Dispose()
        {
        }

        #region Fields

        public bool EnterField(string name)
        {
            Frame frame = Top;
            if (!SerializationNode.HoldsContent(frame.Node.Kind))
                throw new InvalidOperationException(string.Format("A {0} has no fields.", frame.Node.Kind));

            List<SerializationNode> children = frame.Node.Children;
            int count = children.Count;
            for (int n = 0; n < count; n++)
            {
                int i = (frame.FieldCursor + n) % count;
                SerializationNode child = children[i];
                if (child.Kind == NodeKind.Field && child.Name == name)
                {
                    frame.FieldCursor = i + 1;
                    frames.Push(new Frame(child));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A parameter of the field just entered (see Serializer.WriteFieldParam), or null when it
        /// has no such parameter.
        /// </summary>
        public string GetElementParam(string name)
        {
            return CheckTop(NodeKind.Field).GetParam(name);
        }

        public void ExitField()
        {
            Exit(NodeKind.Field);
        }

        #endregion

        #region Objects

        /// <summary>
        /// Enters the next object. Returns false when there is nothing left to read here.
        /// </summary>
        public bool EnterObject()
        {
            SerializationNode node = NextItem(true);
            if (node == null)
                return false;
            Expect(node, NodeKind.Object);
            frames.Push(new Frame(node));
            return true;
        }

        public void ExitObject()
        {
            Exit(NodeKind.Object);
        }

        #endregion

        #region Containers

        /// <summary>
        /// Enters the next container and returns its element count.
        /// </summary>
        public int EnterContainer()
        {
            SerializationNode node = NextItem(false);
            Expect(node, NodeKind.Container);
            frames.Push(new Frame(node));
            return node.Children.Count;
        }

        /// <summary>
        /// Enters the next element of the current container; false when none is left.
        /// </summary>
        public bool EnterElement()
        {
            return EnterChild(NodeKind.Container);
        }

        public void ExitElement()
        {
            Exit(NodeKind.Element);
        }

        public void ExitContainer()
        {
            Exit(NodeKind.Container);
        }

        #endregion

        #region Dictionaries

        /// <summary>
        /// Enters the next dictionary and returns its entry count.
        /// </summary>
        public int EnterDictionary()
        {
            SerializationNode node = NextItem(false);
            Expect(node, NodeKind.Dictionary);
            frames.Push(new Frame(node));
            return node.Children.Count;
        }

        /// <summary>
        /// Enters the next entry of the current dictionary; false when none is left.
        /// </summary>
        public bool EnterDictionaryEntry()
        {
            return EnterChild(NodeKind.Dictionary);
        }

        public bool EnterDictionaryKey()
        {
            frames.Push(new Frame(CheckTop(NodeKind.DictionaryEntry).Children[0]));
            return true;
        }

        public void ExitDictionaryKey()
        {
            Exit(NodeKind.DictionaryKey);
        }

        public bool EnterDictionaryValue()
        {
            frames.Push(new Frame(CheckTop(NodeKind.DictionaryEntry).Children[1]));
            return true;
        }

        public void ExitDictionaryValue()
        {
            Exit(NodeKind.DictionaryValue);
        }

        public void ExitDictionaryEntry()
        {
            Exit(NodeKind.DictionaryEntry);
        }

        public void ExitDictionary()
        {
            Exit(NodeKind.Dictionary);
        }

        #endregion

        #region Values

        public void Read(out bool value)
        {
            value = (bool)ReadValue(NodeKind.Bool);
        }

        public void Read(out int value)
        {
            value = (int)ReadValue(NodeKind.Int32);
        }

        public void Read(out uint value)
        {
            value = (uint)ReadValue(NodeKind.UInt32);
        }

        public void Read(out long value)
        {
            value = (long)ReadValue(NodeKind.Int64);
        }

        public void Read(out ulong value)
        {
            value = (ulong)ReadValue(NodeKind.UInt64);
        }

        public void Read(out float value)
        {
            value = (float)ReadValue(NodeKind.Single);
        }

        public void Read(out double value)
        {
            value = (double)ReadValue(NodeKind.Double);
        }

        public void Read(out string value)
        {
            value = (string)ReadValue(NodeKind.String);
        }

        public void Read(out DateTime value)
        {
            value = (DateTime)ReadValue(NodeKind.DateTime);
        }

        public void Read(out TimeSpan value)
        {
            value = (TimeSpan)ReadValue(NodeKind.TimeSpan);
        }

        /// <summary>
        /// Each read gives a fresh copy of the stored array (or null).
        /// </summary>
        public void Read(out byte[] value)
        {
            byte[] stored = (byte[])ReadValue(NodeKind.Bytes);
            value = stored == null ? null : (byte[])stored.Clone();
        }

        #endregion

        private Frame Top
        {
            get
            {
                if (frames.Count == 0)
                    throw new InvalidOperationException("Nothing to read.");
                return frames.Peek();
            }
        }

        private object ReadValue(NodeKind kind)
        {
            SerializationNode node = NextItem(false);
            Expect(node, kind);
            return node.Value;
        }

        /// <summary>
        /// The next item (not a field) of the current content, or null / IOException when
        /// none is left.
        /// </summary>
        private SerializationNode NextItem(bool optional)
        {
            Frame frame = Top;
            if (!SerializationNode.HoldsContent(frame.Node.Kind))
                throw new InvalidOperationException(string.Format("Cannot read an item directly inside a {0}.", frame.Node.Kind));

            List<SerializationNode> children = frame.Node.Children;
            while (frame.ItemCursor < children.Count)
            {
                SerializationNode child = children[frame.ItemCursor++];
                if (child.Kind != NodeKind.Field)
                    return child;
            }

            if (optional)
                return null;
            throw new IOException(string.Format("Nothing left to read in this {0}.", frame.Node.Kind));
        }

        private bool EnterChild(NodeKind parentKind)
        {
            Frame frame = CheckTopFrame(parentKind);
            if (frame.ItemCursor >= frame.Node.Children.Count)
                return false;
            frames.Push(new Frame(frame.Node.Children[frame.ItemCursor++]));
            return true;
        }

        private static void Expect(SerializationNode node, NodeKind kind)
        {
            if (node == null)
                throw new IOException(string.Format("Expected a {0}, found nothing.", kind));
            if (node.Kind != kind)
                throw new IOException(string.Format("Expected a {0}, found a {1}.", kind, node.Kind));
        }

        private void Exit(NodeKind kind)
        {
            CheckTopFrame(kind);
            frames.Pop();
        }

        private SerializationNode CheckTop(NodeKind kind)
        {
            return CheckTopFrame(kind).Node;
        }

        private Frame CheckTopFrame(NodeKind kind)
        {
            Frame frame = Top;
            if (frame.Node.Kind != kind)
                throw new InvalidOperationException(string.Format("Expected to be inside a {0}, but inside a {1}.", kind, frame.Node.Kind));
            return frame;
        }
    }
}
