/*
 * Checks each node of a parsed XHTML document against an SGML DTD as the base stream parser raises
 * its validation event. Every constructor hooks _ValidateNode to ValidateNodeEvent. Each call
 * loads the DTD on demand, skips text, comment, doctype, anchor, XML and ASP nodes, and checks the
 * others for end tags, attributes and placement under an ancestor. Element declarations are cached
 * per node and the cache is dropped whenever the DTD is reloaded. Findings go to the abstract Log
 * that subclasses implement, and the four-argument overload reports them as errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Reflection;
using ZenraTra.Parsers;
using ZenraTra.General;
using ZenraTra.Net;

namespace HtmlHelper
{
    /// <summary>
    /// Validate an XHTML document against its DTD.
    /// </summary>
    public abstract class XValidatingParser  : XParseStream
    {
        /// <summary>
        /// Kinds of problem passed to Log, so a subclass can filter or classify what it records.
        /// </summary>
        public enum EError
        {
            None,
            UndefinedInDTD,
            ParentUndefinedInDTD,
            ContentNotAllowed,
            NoEndTag,
            InvalidAttributeName,
            InvalidAttribute,
            DuplicateAttribute
        }


        /// <summary>
        /// When not null, used instead of the doctype's URI as the DTD location.
        /// </summary>
        private string sDTDUriOverride;
        private Sgml.SgmlDtd _dtd;
        /// <summary>
        /// Records whether a doctype node existed at first load; while it stays false, any later
        /// call that finds a doctype node discards the DTD and the declaration cache and loads
        /// again.
        /// </summary>
        private bool bDoctypeBeforeDtd;
        /// <summary>
        /// Name table handed to every DTD parse this instance performs.
        /// </summary>
        private XmlNameTable _nametable = new NameTable();

        /// <summary>
        /// Per-node declaration cache; null results are stored too, so a failed lookup is not
        /// repeated for the same node.
        /// </summary>
        private DeclarationDictionary dictDecl = new DeclarationDictionary();

        /// <summary>
        /// Abstract method to log an error to the logger of the application's choice
        /// </summary>
        /// <param name="eerr">Error number</param>
        /// <param name="xnd">XML node offending</param>
        /// <param name="xpAttr">offending attribute if any</param>
        /// <param name="sMsg">message from parser</param>
        /// <param name="bError">true if error, false if warning</param>
        public abstract void Log(EError eerr, XHTMLParser.XNode xnd, XHTMLParser.XPair xpAttr, string sMsg, bool bError);

        public class DeclarationDictionary : Dictionary<XHTMLParser.XNode, Sgml.ElementDecl>
        {
            public DeclarationDictionary()
            {
            }
        }

        /// <summary>
        /// Keyed by the attribute name as written, with the default case-sensitive comparer, to
        /// catch repeats within one element.
        /// </summary>
        public class AttributeDictionary : Dictionary<string, XHTMLParser.XPair>
        {
            public AttributeDictionary()
            {
            }
        }

        /// <summary>
        /// The constructors differ only in input source; each must register the handler, or no node
        /// is ever validated.
        /// </summary>
        public XValidatingParser(TextReader txrdr)
            : base(txrdr)
        {
            this.ValidateNodeEvent += new ValidateNode(_ValidateNode);
        }
        public XValidatingParser(string sfnXHTML, Encoding enc)
            : base(sfnXHTML, enc)
        {
            this.ValidateNodeEvent += new ValidateNode(_ValidateNode);
        }
        /// <summary>
        /// Encoding.GetEncoding throws if the encoding name is unknown.
        /// </summary>
        public XValidatingParser(string sfnXHTML, string sInputEncoding)
            : base(sfnXHTML, Encoding.GetEncoding(sInputEncoding))
        {
            this.ValidateNodeEvent += new ValidateNode(_ValidateNode);
        }
        public XValidatingParser(string sfnXHTML)
            : base(sfnXHTML)
        {
            this.ValidateNodeEvent += new ValidateNode(_ValidateNode);
        }

        public string DtdUriOverride
        {
            get { return sDTDUriOverride; }
            set { sDTDUriOverride = value; }
        }

        /// <summary>
        /// Assigning a DTD before parsing skips the first load, but a doctype found later still
        /// replaces it, because bDoctypeBeforeDtd stays false.
        /// </summary>
        public Sgml.SgmlDtd Dtd
        {
            get { return _dtd; }
            set { _dtd = value; }
        }


        /// <summary>
        /// Driver function to validate the node
        /// </summary>
        /// <param name="xnd"></param>
        protected void _ValidateNode(XHTMLParser.XNode xnd)
        {
            if (this.Dtd == null)
            {
                this.bDoctypeBeforeDtd = (this.DoctypeNode != null);
                LoadDtd();
            }
            else if (!this.bDoctypeBeforeDtd && (this.DoctypeNode != null))
            {
                _dtd = null;
                this.dictDecl = new DeclarationDictionary();
                LoadDtd();
            }
            // The DTD is settled before this check, so filtered-out nodes can still trigger a
            // load.
            if (Validatable(xnd))
                _Validate(xnd);
        }
        /// <summary>
        /// True if the node should be validated, false if it contains just text or should be arbitrary according the the spec
        /// </summary>
        /// <param name="xnd"></param>
        /// <returns></returns>
        private bool Validatable(XHTMLParser.XNode xnd)
        {
            if (xnd is XHTMLParser.XNodeAnchor)
                return false;
            if (xnd is XHTMLParser.XText)
                return false;
            if (xnd is XHTMLParser.XXMLNode)
                return false;
            if (xnd is XHTMLParser.XComment)
                return false;
            if (xnd is XHTMLParser.XDoctypeNode)
                return false;
            if (xnd is XHTMLParser.XASPNode)
                return false;
            return true;

        }

        /// <summary>
        /// Find the declaration for the node in the DTD, caching the result per node
        /// </summary>
        /// <param name="xnd"></param>
        /// <returns></returns>
        private Sgml.ElementDecl FindDeclaration(XHTMLParser.XNode xnd)
        {
            Sgml.ElementDecl ed=null;
            // An empty tag returns null without caching; a cache hit returns the stored value,
            // which may itself be null.
            if (xnd.Tag == null || xnd.Tag.Length == 0 || dictDecl.TryGetValue(xnd, out ed))
                return ed;
            // With no DTD loaded the null result is cached for this node as well.
            ed = (this.Dtd != null ? this.Dtd.FindElement(xnd.Tag) : null);
            this.dictDecl[xnd] = ed;
            return ed;
        }

        /// <summary>
        /// Detailed validation of a node begins here
        /// </summary>
        /// <param name="xnd"></param>
        private void _Validate(XHTMLParser.XNode xnd)
        {
            // verify that we are allowed by the immediate parent 
            // and that we are allowed to have the attribute-value pairs that we were given
            Sgml.ElementDecl edCur = null;
            if (this.Dtd != null)
            {
                edCur = FindDeclaration(xnd);
                if (edCur != null)
                {
                    // Only a node the parser marks Dangling whose declaration requires an end tag
                    // is reported.
                    if (xnd.Dangling && !edCur.EndTagOptional)
                    {
                        Log(EError.NoEndTag, xnd, null, String.Format("No end tag found and end tag not optional"));
                    }
                }
            }

            if (edCur != null)
            {
                // check attributes vs.  allowable
                AttributeDictionary attrs = new AttributeDictionary();
                // The first occurrence of a name wins; duplicates and malformed names are logged
                // and skipped, so only the first of class="a" class="b" is checked against the
                // DTD.
                foreach(XHTMLParser.XPair xp in xnd.Attributes)
                {
                    if (attrs.ContainsKey(xp.Attribute))
                    {
                        this.Log(EError.DuplicateAttribute, xnd, xp, String.Format("Attribute '{0}' is duplicated", xp.Attribute));
                        continue;
                    }
                    else if (!this.ValidAttributeName(xp.Attribute))
                    {
                        this.Log(EError.InvalidAttributeName, xnd, xp, String.Format("Attribute name '{0}' is invalid", xp.Attribute));
                        continue;
                    }
                        
                    attrs.Add(xp.Attribute, xp);
                    Sgml.AttDef ad = edCur.FindAttribute(xp.Attribute);
                    if (null == ad)
                    {
                        this.Log(EError.InvalidAttribute, xnd, xp, String.Format("Attribute '{0}' not allowed", xp.Attribute));
                    }
                }

            }
            else
            {
                // Undeclared elements, including every element when no DTD could be loaded, stop
                // here without the parent check.
                this.Log(EError.UndefinedInDTD, xnd, null, "no element declaration found in DTD");
                return;
            }
            
            // validate parent node allowed children, if it is definied in DTD
            {
                // Upper-cased tag is what CanContain is given.
                string sTag = xnd.Tag.ToUpper();
                XHTMLParser.XNode xndParent = xnd.Parent;
                {
                    // find our parent, if it is defined in the DTD
                    bool bValid = false;
                    // Walks up the ancestors until one that is declared, not EMPTY and can contain
                    // this tag is found; a declared ancestor that cannot contain it passes the
                    // search to its own parent, while an undeclared ancestor ends the search.
                    do
                    {
                        Sgml.ElementDecl ed = this.FindDeclaration(xndParent);
                        if (ed == null)
                        {
                            // The root element's parent has no declaration, so it is accepted when
                            // its tag matches the DTD name ignoring case, as with html under a DTD
                            // named HTML.
                            if (String.Compare(this.Dtd.Name, xnd.Tag, true) == 0)
                            {
                                bValid = true;
                                break;
                            }
                            this.Log(EError.ParentUndefinedInDTD, xnd, null, "Parent node has no DTD declaration");
                            break;
                        }
                        else if (ed.ContentModel.DeclaredContent != Sgml.DeclaredContent.EMPTY && ed.CanContain(sTag, Dtd))
                        {
                            bValid = true;
                            break;
                        }
                        // The walk ends at the anchor node, so an element no ancestor accepts
                        // falls through with bValid false.
                        xndParent = xndParent.Parent;
                    } while (xndParent != this.Anchor);
                    if (!bValid)
                    {
                        this.Log(EError.ContentNotAllowed, xnd, null, "Content not allowed by parent or not found");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a name that is a valid NMTOKEN and, if it has a colon, whose text after the
        /// first colon is an NCName; "xml:lang" passes, while "a:" and "a:b:c" fail. Any exception
        /// thrown by the checks yields false.
        /// </summary>
        private bool ValidAttributeName(string name)
        {
            try
            {
                XmlConvert.VerifyNMTOKEN(name);
                int ich = name.IndexOf(':');
                if (ich >= 0)
                {
                    string s = name.Substring(ich + 1);
                    XmlConvert.VerifyNCName(s);
                }

                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses the DTD source: the override, else the doctype URI, else an embedded resource
        /// when the doctype is XHTML.
        /// </summary>
        private void LoadDtd()
        {
            Uri uri = null;
            string sDtdUri = (this.sDTDUriOverride != null ? sDTDUriOverride : this.DoctypeUri);
            XHTMLParser.XDoctypeNode xdtd = this.DoctypeNode;

            // With no URI and a doctype other than XHTML nothing is loaded and Dtd stays null, so
            // the next validated node tries again.
            if (sDtdUri == null || sDtdUri == "")
            {
                if (this.Doctype == XHTMLParser.EDoctype.XHTML)
                {
                    // Attempt to load it from embedded resource
                    Assembly assembly = typeof(Sgml.SgmlReader).Assembly;
                    // Resource name is the simple name of the assembly holding SgmlReader followed
                    // by ".Html.dtd".
                    string sEmbedded = assembly.FullName.Split(',')[0] + ".Html.dtd";
                    Stream stream = assembly.GetManifestResourceStream(sEmbedded);
                    StreamReader sr = new StreamReader(stream);
                    this._dtd = Sgml.SgmlDtd.Parse(uri, "HTML", null, sr, null, null, this._nametable);
                    return;
                }
            }
            else
            {
                // Defaults used when no doctype node exists but a URI came from the override.
                string docCategory = "html";
                string publicID = "PUBLIC";
                if (xdtd != null)
                {
                    docCategory = xdtd.DocumentCategory;
                    publicID = xdtd.PublicID;
                }
                if (sDtdUri.IndexOf("://") > 0)
                {
                    uri = new Uri(sDtdUri);
                }
                else
                {
                    uri = new Uri("file://" + sDtdUri.Replace('\\', '/'));
                    sDtdUri = uri.ToString();
                }
                this._dtd = Sgml.SgmlDtd.Parse(uri, docCategory
                  , publicID, sDtdUri, null, null, this._nametable);
            }
        }



        /// <summary>
        /// Shorthand that always reports as an error, not a warning.
        /// </summary>
        protected void Log(EError eerr, XHTMLParser.XNode xnd, XHTMLParser.XPair xpAttr, string sMsg)
        {
            this.Log(eerr, xnd, xpAttr, sMsg, true);
        }

    }
}
