using System;
using System.Collections.Generic;

namespace Managers.Serialization
{
    /// <summary>
    /// Writes managers' state as a tree: named fields (with optional string parameters), typed
    /// values, objects, containers with their elements, and dictionaries with key/value entries.
    /// The top level is an object of its own, so fields can be written straight away. Every Start
    /// must be closed by its End in order, and a container or dictionary must get exactly the
    /// number of elements or entries announced when it was started; a slip throws
    /// InvalidOperationException. Finish encodes the whole tree and hands it to the concrete
    /// format (see Bin.BinSerializer); nothing is written out before Finish.
    /// </summary>
    public abstract class Serializer : IDisposable
    {
        private readonly Stack<SerializationNode> open = new Stack<SerializationNode>();
        private readonly SerializationNode root;
        private bool fieldParamsOpen;
        private bool finished;

        protected Serializer()
        {
            root = SerializationNode.Group(NodeKind.Root);
            open.Push(root);
        }

        /// <summary>
        /// Receives the encoded tree once, from Finish.
        /// </summary>
        protected abstract void WriteEncodedTree(byte[] tree);

        public void Finish()
        {
            CheckWritable();
            if (open.Count != 1)
                throw new InvalidOperationException(string.Format("Finish called with an unclosed {0}.", open.Peek().Kind));

            finished = true;
            WriteEncodedTree(SerializationCodec.Encode(root));
        }

        public virtual void Dispose()
        {
        }

        #region Fields

        public void WriteStartField(string name)
        {
            StartField(name);
        }

        /// <summary>
        /// Starts a field whose parameters follow (WriteFieldParam) until WriteEndFieldParams; the
        /// field's content comes after that and it ends with WriteEndField as usual.
        /// </summary>
        public void WriteStartFieldWithParams(string name)
        {
            StartField(name).Params = new List<KeyValuePair<string, string>>();
            fieldParamsOpen = true;
        }

        public void WriteFieldParam(string name, string value)
        {
            if (!fieldParamsOpen)
                throw new InvalidOperationException("WriteFieldParam outside WriteStartFieldWithParams.");
            if (name == null)
                throw new ArgumentNullException("name");
            open.Peek().Params.Add(new KeyValuePair<string, string>(name, value));
        }

        public void WriteEndFieldParams()
        {
            if (!fieldParamsOpen)
                throw new InvalidOperationException("WriteEndFieldParams outside WriteStartFieldWithParams.");
            fieldParamsOpen = false;
        }

        public void WriteEndField()
        {
            End(NodeKind.Field);
        }

        private SerializationNode StartField(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            return StartContent(SerializationNode.Field(name));
        }

        #endregion

        #region Objects

        public void WriteStartObject()
        {
            StartContent(SerializationNode.Group(NodeKind.Object));
        }

        public void WriteEndObject()
        {
            End(NodeKind.Object);
        }

        #endregion

        #region Containers

        public void WriteStartContainer(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            StartContent(SerializationNode.Group(NodeKind.Container)).DeclaredCount = count;
        }

        public void WriteStartElement()
        {
            Start(NodeKind.Container, SerializationNode.Group(NodeKind.Element));
        }

        public void WriteEndElement()
        {
            End(NodeKind.Element);
        }

        public void WriteEndContainer()
        {
            End(NodeKind.Container);
        }

        #endregion

        #region Dictionaries

        public void WriteStartDictionary(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            StartContent(SerializationNode.Group(NodeKind.Dictionary)).DeclaredCount = count;
        }

        public void WriteStartDictionaryEntry()
        {
            Start(NodeKind.Dictionary, SerializationNode.Group(NodeKind.DictionaryEntry));
        }

        public void WriteStartDictionaryKey()
        {
            if (CheckTop(NodeKind.DictionaryEntry).Children.Count != 0)
                throw new InvalidOperationException("A dictionary entry takes one key, before its value.");
            Start(NodeKind.DictionaryEntry, SerializationNode.Group(NodeKind.DictionaryKey));
        }

        public void WriteEndDictionaryKey()
        {
            End(NodeKind.DictionaryKey);
        }

        public void WriteStartDictionaryValue()
        {
            if (CheckTop(NodeKind.DictionaryEntry).Children.Count != 1)
                throw new InvalidOperationException("A dictionary entry takes one value, after its key.");
            Start(NodeKind.DictionaryEntry, SerializationNode.Group(NodeKind.DictionaryValue));
        }

        public void WriteEndDictionaryValue()
        {
            End(NodeKind.DictionaryValue);
        }

        public void WriteEndDictionaryEntry()
        {
            if (CheckTop(NodeKind.DictionaryEntry).Children.Count != 2)
                throw new InvalidOperationException("A dictionary entry needs a key and a value.");
            End(NodeKind.DictionaryEntry);
        }

        public void WriteEndDictionary()
        {
            End(NodeKind.Dictionary);
        }

        #endregion

        #region Values

        public void Write(bool value)
        {
            AddValue(NodeKind.Bool, value);
        }

        public void Write(int value)
        {
            AddValue(NodeKind.Int32, value);
        }

        public void Write(uint value)
        {
            AddValue(NodeKind.UInt32, value);
        }

        public void Write(long value)
        {
            AddValue(NodeKind.Int64, value);
        }

        public void Write(ulong value)
        {
            AddValue(NodeKind.UInt64, value);
        }

        public void Write(float value)
        {
            AddValue(NodeKind.Single, value);
        }

        public void Write(double value)
        {
            AddValue(NodeKind.Double, value);
        }

        /// <summary>
        /// A null string is kept as null.
        /// </summary>
        public void Write(string value)
        {
            AddValue(NodeKind.String, value);
        }

        /// <summary>
        /// Keeps the ticks and the Kind (Utc, Local, Unspecified) as they are, with no conversion.
        /// </summary>
        public void Write(DateTime value)
        {
            AddValue(NodeKind.DateTime, value);
        }

        public void Write(TimeSpan value)
        {
            AddValue(NodeKind.TimeSpan, value);
        }

        /// <summary>
        /// A null array is kept as null. The array is copied, so later changes to it are not saved.
        /// </summary>
        public void Write(byte[] value)
        {
            AddValue(NodeKind.Bytes, value == null ? null : (byte[])value.Clone());
        }

        #endregion

        private void AddValue(NodeKind kind, object value)
        {
            StartContent(SerializationNode.Leaf(kind, value));
        }

        /// <summary>
        /// Adds an item (value, field, object, container, dictionary) to the open node, which must
        /// be one that holds free content; group items are opened.
        /// </summary>
        private SerializationNode StartContent(SerializationNode node)
        {
            CheckWritable();
            SerializationNode parent = open.Peek();
            if (!SerializationNode.HoldsContent(parent.Kind))
                throw new InvalidOperationException(string.Format("Cannot write a {0} directly inside a {1}.", node.Kind, parent.Kind));
            parent.Children.Add(node);
            if (!node.IsValue)
                open.Push(node);
            return node;
        }

        private void Start(NodeKind parentKind, SerializationNode node)
        {
            CheckWritable();
            SerializationNode parent = CheckTop(parentKind);
            parent.Children.Add(node);
            open.Push(node);
        }

        private void End(NodeKind kind)
        {
            CheckWritable();
            SerializationNode node = CheckTop(kind);
            if ((kind == NodeKind.Container || kind == NodeKind.Dictionary) && node.Children.Count != node.DeclaredCount)
                throw new InvalidOperationException(string.Format("{0} announced {1} items but got {2}.", kind, node.DeclaredCount, node.Children.Count));
            open.Pop();
        }

        private SerializationNode CheckTop(NodeKind kind)
        {
            SerializationNode top = open.Peek();
            if (top.Kind != kind)
                throw new InvalidOperationException(string.Format("Expected an open {0}, found {1}.", kind, top.Kind));
            return top;
        }

        private void CheckWritable()
        {
            if (finished)
                throw new InvalidOperationException("The serializer is finished.");
            if (fieldParamsOpen)
                throw new InvalidOperationException("Field parameters are still open: call WriteEndFieldParams.");
        }
    }
}
