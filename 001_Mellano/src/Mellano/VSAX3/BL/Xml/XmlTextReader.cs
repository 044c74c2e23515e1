#region Using Directives

using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Text;

#endregion

namespace Mellano.VSAX3.BL.Xml
{
    /// <summary>
    /// Represents a reader that provides fast, non-cached, forward-only access to XML data.
    /// </summary>
    /// <remarks>
    /// The System.Xml.XmlTextReader class does not expand default attributes or general entities.
    /// XmlTextReader has all of the functionality of System.Xml.XmlReader and these additional features:
    /// 1. White space normalization, resolution of character entities, etc.
    /// 2. Reading untyped data (base64 and binhex). For more information, see the System.Xml.XmlReader
    /// 3. Namespace support (For more information, see the XML Namespaces specification available on the W3C Web site at http://www.w3.org/TR/REC-xml-names/.)
    /// XmlResolver
    /// Each time the System.Xml.XmlTextReader encounters an external resource (for example,
    /// a file or URI resolved DTD, or a "SCHEMALOCATION" attached to an XML Schema Definition Language (XSD) or XML-Data Reduced (XDR)) 
    /// it resolves the resource using the System.Net.XmlResolver available in the System.Net namespace.
    /// You can create your own resolver by deriving from XmlResolver or you can use the existing resolver by
    /// instantiating the XmlSecureResolver class. Because this class has a public constructor, developers can use
    /// this class to resolve an external resource without writing the custom code necessary to accomplish the
    /// same thing. The instantiated resolver is then passed into the XmlTextReader by setting the 
    /// System.Xml.XmlTextReader.XmlResolver property.
    /// </remarks>
    public class XmlTextReader : XmlReader
    {
        /// <summary>
        /// Internal object.
        /// </summary>
        protected readonly XmlReader XmlReader;
        /// <summary>
        /// Depth of the previous and of the current element, used to tell when an end tag moves
        /// back up the tree.
        /// </summary>
        private long _lastCount;
        private long _presCount;

        /// <summary>
        /// Initializes a new instance of the System.Xml.XmlTextReader using the specified System.IO.Stream and
        /// System.Xml.XmlNameTable.
        /// </summary>
        /// <param name="xmlReader">The XmlReader object to process.</param>
        public XmlTextReader(XmlReader xmlReader)
            : this(xmlReader, null)
        {
        }

        // ReSharper disable once MemberCanBePrivate.Global
        protected XmlTextReader(XmlReader xmlReader, XmlReaderSettings settings)
        {
            // When settings are given, the wrapped reader is rebuilt with schema validation. The
            // settings are cloned, so the caller's object is not changed by adding a handler.
            if (settings != null)
            {
                XmlReaderSettings configured = settings.Clone();
                // CloseInput is false so closing the validating layer does not close the reader
                // passed in.
                configured.CloseInput = false;
                
                
                // The handler is a virtual no-op; subclasses override it to collect validation
                // events.
                configured.ValidationEventHandler += XmlReaderSettings_ValidationEventHandler;
                configured.ValidationType = ValidationType.Schema;
                XmlReader = Create(xmlReader, configured);
                Settings = configured;
            }
            else
            {
                XmlReader = xmlReader;
            }
        }

        protected virtual void XmlReaderSettings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
        }
        #region ReaderCopy

        /// <summary>
        /// Gets XMLReaderSettings
        /// </summary>
        public XmlReaderSettings Settings { get; private set; }
        // ReSharper disable once InconsistentNaming

        /// <summary>
        /// When overridden in a derived class, gets the number of attributes on the current node.
        /// </summary>
        public override int AttributeCount
        {
            get
            {
                return XmlReader.AttributeCount;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the base URI of the current node.
        /// </summary>
        /// <returns>The base URI of the current node.</returns>
        public override string BaseURI
        {
            get
            {
                return XmlReader.BaseURI;
            }
        }

        /// <summary>
        /// When overridden in a derived class, changes the ReadState to Closed.
        /// </summary>
        public override void Close()
        {
            XmlReader.Close();
        }

        /// <summary>
        /// When overridden in a derived class, gets the depth of the current node.
        /// </summary>
        /// <returns>
        /// The depth of the current node in the XML document.
        /// </returns>
        public override int Depth
        {
            get
            {
                return XmlReader.Depth;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the reader is positioned at the end of the stream.
        /// </summary>
        /// <returns>
        /// true if the reader is positioned at the end of the stream; otherwise, false.
        /// </returns>
        public override bool EOF
        {
            get
            {
                return XmlReader.EOF;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the value of the attribute with the specified index.
        /// </summary>
        /// <param name="i">The index of the attribute.</param>
        /// <returns>
        /// The value of the specified attribute.
        /// </returns>
        public override string GetAttribute(int i)
        {
           return XmlReader.GetAttribute(i);
        }

        /// <summary>
        /// When overridden in a derived class, gets the value of the attribute with the specified LocalName and NamespaceURI.
        /// </summary>
        /// <param name="name">The LocalName of the attribute.</param>
        /// <param name="namespaceUri">The NamespaceURI of the attribute.</param>
        /// <returns>
        /// The value of the specified attribute. If the attribute is not found, null is returned.
        /// </returns>
        public override string GetAttribute(string name, string namespaceUri)
        {
            return XmlReader.GetAttribute(name, namespaceUri);
        }

        public override string GetAttribute(string name)
        {
            return XmlReader.GetAttribute(name);
        }
        
        public override bool IsEmptyElement
        {
            get
            {
                return XmlReader.IsEmptyElement;
            }
        }

        public override string Name
        {
            get
            {
                return XmlReader.Name;
            }
        }

        public override string LocalName => XmlReader.LocalName;

        public override string LookupNamespace(string prefix)
        {
            return XmlReader.LookupNamespace(prefix);
        }

        public override bool MoveToAttribute(string name, string ns)
        {
            return XmlReader.MoveToAttribute(name, ns);
        }

        public override bool MoveToAttribute(string name)
        {
            return XmlReader.MoveToAttribute(name);
        }

        public override bool MoveToElement()
        {
            return XmlReader.MoveToElement();
        }

        public override bool MoveToFirstAttribute()
        {
            return XmlReader.MoveToFirstAttribute();
        }

        public override bool MoveToNextAttribute()
        {
            return XmlReader.MoveToNextAttribute();
        }

        public override XmlNameTable NameTable => XmlReader.NameTable;

        public override string NamespaceURI => XmlReader.NamespaceURI;

        public override XmlNodeType NodeType => XmlReader.NodeType;

        public override string Prefix => XmlReader.Prefix;

        public override IXmlSchemaInfo SchemaInfo => XmlReader.SchemaInfo;

        /// <summary>
        /// Gets current full path to XML element
        /// </summary>
        public string Path
        {
            get
            {
                return _builderPath.ToString();
            }
        }

        /// <summary>
        /// Gets current XPath to XML element
        /// </summary>
        public string XPath
        {
            get
            {
                return _builderXPath.ToString();
            }
        }

        /// <summary>
        /// Reads the next node and keeps Path and XPath up to date. Path lists element names joined
        /// by '/'; XPath adds a sibling position to each step.
        /// </summary>
        public override bool Read()
        {
            bool _result = XmlReader.Read();

            switch (XmlReader.NodeType)
            {
                case XmlNodeType.Element:
                {
                    // Both builders are rebuilt from the stack for every start element.
                    _builderPath.Clear();
                    _builderXPath.Clear();
                    _stackPath.Push(Name);
                    var _reverse = _stackPath.Reverse().ToArray();

                    _lastCount = _presCount;
                    _presCount = _reverse.Length;

                    long _count = 0;
                    foreach (var _item in _reverse)
                    {
                        _count++;
                        _builderPath.AppendFormat("{0}/", _item);
                        // Path grows one segment per step, so each prefix is looked up on its own.
                        // For example, the second b under a counts a/b/ as 2 and yields
                        // /a[1]/b[2].
                        if (!_dictionaryXPath.ContainsKey(Path))
                        {
                            _dictionaryXPath.Add(Path, 1);
                            _builderXPath.AppendFormat("/{0}[1]", _item);
                        }
                        else
                        {
                            // Only the last, newly opened step bumps its count; the ancestor steps
                            // reuse their stored position.
                            if (_count == _presCount)
                            {
                                _dictionaryXPath[Path] = _dictionaryXPath[Path] + 1;
                            }
                            _builderXPath.AppendFormat("/{0}[{1}]", _item,_dictionaryXPath[Path]);
                        }
                    }
                    // An empty element has no EndElement node, so it is popped here to keep the
                    // stack matching the open elements.
                    if (XmlReader.IsEmptyElement)
                    {
                        _stackPath.Pop();
                    }
                    break;
                }
                case XmlNodeType.EndElement:
                {
                    _builderPath.Clear();
                    _builderPath.AppendFormat("{0}/", string.Join("/", _stackPath.Reverse()));

                    _lastCount = _presCount;
                    _presCount = _stackPath.LongCount();

                    
                    // The depth shrank, so this end tag closes a deeper level: its last XPath step
                    // is cut off and the sibling counts below the new depth are dropped.
                    if ((_lastCount - _presCount) > 0)
                    {
                        var _currentXPath = XPath;
                        var _point = _currentXPath.LastIndexOf("/", System.StringComparison.Ordinal);
                        var _length = _currentXPath.LastIndexOf("]", System.StringComparison.Ordinal) + 1 - _point;
                        if (_point != 0 && _length != 0)
                        {
                            _builderXPath.Remove(_point, _length);
                        }

                        // Keys deeper than the current depth belong to a closed subtree; removing
                        // them restarts numbering at [1] when the same names appear under a new
                        // parent.
                        var _removedPaths = from _path in _dictionaryXPath.Keys
                                            where _path.Split(new[] {'/'},System.StringSplitOptions.RemoveEmptyEntries).Count() > _presCount
                                            select _path;

                        foreach (var _removedpath in _removedPaths.ToArray())
                        {
                            _dictionaryXPath.Remove(_removedpath);
                        }
                    }
                    _stackPath.Pop();
                    break;
                }
            }
            return _result;
        }

        public override bool ReadAttributeValue()
        {
            return XmlReader.ReadAttributeValue();
        }

        public override ReadState ReadState => XmlReader.ReadState;

        public override void ResolveEntity()
        {
            XmlReader.ResolveEntity();
        }

        public override string Value => XmlReader.Value;

        #endregion

        #region XMLPath

        /// <summary>
        /// Stringbuilder for full path to XML element.
        /// </summary>
        private readonly StringBuilder _builderPath = new StringBuilder();

        /// <summary>
        /// Stringbuilder for XPath to XML element.
        /// </summary>
        private readonly StringBuilder _builderXPath = new StringBuilder();
        
        /// <summary>
        /// Stack for path to XML element.
        /// </summary>
        private readonly Stack<string> _stackPath = new Stack<string>();

        /// <summary>
        /// Dictionary for counts of XML elements
        /// </summary>
        private readonly IDictionary<string,ulong> _dictionaryXPath = new Dictionary<string, ulong>();
        
        #endregion
    }
}
