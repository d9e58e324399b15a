/*
 * Crawls web links outward from a base URI using a multithreaded worker. Start registers the base
 * item, pairs it with itself and queues that pair. Each ItemProcess call, running on a worker
 * thread, sends a HEAD request, and for same-root HTML pages or certain error statuses it also
 * sends a GET. A fetched page is parsed into a node tree whose a, meta, img, link, frame, video,
 * audio, iframe and script tags yield further links, and each http link is recorded as a pair in
 * the shared XLinkResults and queued once, unless an exclusion entry matches. Items are
 * deduplicated by normalized address string and pairs by item reference, under locks on items,
 * results and the checker. Start, Stop and Exhausted must run on the constructing thread, and
 * Results can be read only after the run has stopped.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using ZenraTra.Net;
using ZenraTra.Parsers;
using ZenraTra.MT;
using ZenraTra.General;

namespace HtmlHelper
{
    /// <summary>
    /// Link checker (crawler)
    /// </summary>
    public class XLinkChecker
    {
        /// <summary>
        /// Worker thread Http timeout in milliseconds
        /// Note: this is not the total time requests take, but the time between
        /// reads across the input stream. Thus, this value can be set moderately low.
        /// If exceptions are thrown due to the timeout, consider increasing the value.
        /// </summary>
        private int cHttpTimeoutMS = -1;
        public int HttpTimeoutMS
        {
            get { return cHttpTimeoutMS; }
            set { cHttpTimeoutMS = value; }
        }

        // trace is an event, so make it a delegate
        public delegate void Tracer(string s);
        /// <summary>
        /// Holds the combined multicast delegate, or null when nobody is subscribed; it is replaced
        /// as a whole, never modified in place.
        /// </summary>
        private static Tracer tracers = null;
        /// <summary>
        /// Custom accessors use a compare-and-swap loop instead of a lock, so subscribing does not
        /// block tracing threads.
        /// </summary>
        public static event Tracer TracerEvent
        {
            add
            {
                // Reads the current list, builds a new combined delegate and publishes it only if
                // the field still holds what was read; if another thread changed it in between,
                // the exchange fails and the loop retries with the fresh value.
                Tracer tp;
                do
                {
                    tp = tracers;
                    // Delegates are immutable, so a thread that is tracing with the old list keeps
                    // a consistent snapshot while this new one is published.
                    Tracer tn = (Tracer)Delegate.Combine(tp, value);
                    if (Interlocked.CompareExchange(ref tracers, tn, tp) == tp)
                    {
                        break;
                    }
                } while (true);
            }
            remove
            {
                Tracer tp;
                do
                {
                    tp = tracers;
                    // Delegate.Remove returns null when the last handler goes, which puts the
                    // field back to its empty state.
                    Tracer tn = (Tracer)Delegate.Remove(tp, value);
                    if (Interlocked.CompareExchange(ref tracers, tn, tp) == tp)
                    {
                        break;
                    }
                } while (true);
            }
        }

        /// <summary>
        /// Alternate static trace suitable for finalizer code
        /// </summary>
        internal static void TraceLine(string s)
        {
            // Every line first goes to System.Diagnostics.Trace with a class prefix, then, without
            // the prefix, to each subscriber.
            Trace.WriteLine(string.Format("XLinkChecker: {0}", s));
            // A local snapshot is taken so a concurrent add or remove cannot null the field
            // between the null test and the loop.
            Tracer trcs = tracers;
            if (trcs != null)
            {
                // Handlers are invoked one by one on the calling thread, often a worker thread; an
                // exception from one handler propagates to the tracer and the remaining handlers
                // are skipped.
                foreach (Tracer tp in trcs.GetInvocationList())
                {
                    tp(s);
                }
            }
        }


        /// <summary>
        /// Http getter
        /// </summary>
        public class XLinkHttpGetter : HttpGzipGet
        {
            // this is used by other classes, so initialize before anything else
            static XLinkHttpGetter()
            {
                // The static constructor runs before the first use of this class, so
                // UserAgentString always has a value; it is a fixed browser-style string that
                // callers may replace.
                UserAgentString = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.0; WOW64; Trident/4.0; SLCC1; .NET CLR 2.0.50727; Media Center PC 5.0; .NET CLR 3.5.21022; .NET CLR 3.5.30729; MS-RTC EA 2; .NET CLR 3.0.30729)";
            }

            /// <summary>
            /// Static, so a change applies to every getter created afterwards on all worker
            /// threads.
            /// </summary>
            public static string UserAgentString
            {
                get;
                set;
            }

            /// <summary>
            /// Headers
            /// </summary>
            protected NameValueCollection nvcHdrs = new NameValueCollection();
            /// <summary>
            /// Per-instance headers merged into each request by BeforeRequest; ItemGetRequest adds
            /// Accept-Language here, and HEAD requests add nothing.
            /// </summary>
            public NameValueCollection AdditionalRequestHeaders
            {
                get { return nvcHdrs; }
            }

            public XLinkHttpGetter(bool bGzip)
                : base(bGzip)
            {
            }

            /// <summary>
            /// Order matters: the extra headers go in first, the base hook runs next, and Accept
            /// and UserAgent are assigned last so that nothing earlier can overwrite them.
            /// </summary>
            public override void BeforeRequest(HttpWebRequest rqst, GetResult grslt)
            {
                rqst.Headers.Add(AdditionalRequestHeaders);
                base.BeforeRequest(rqst, grslt);
                rqst.Accept = "*/*";
                rqst.UserAgent = XLinkHttpGetter.UserAgentString;
            }
        } //end of class XLinkHttpGetter

        /// <summary>
        /// Some details of one link
        /// </summary>
        public class XLinkItem
        {
            /// <summary>
            /// Results from this item
            /// </summary>
            private XLinkResults results;
            /// <summary>
            /// With no relative string, GetUri returns the given URI unchanged as the item's
            /// address.
            /// </summary>
            public XLinkItem(XLinkResults results, Uri uri)
                : this(results, uri, null)
            {
            }

            /// <summary>
            /// Create XLinkItem from a string and base URI
            /// </summary>
            public XLinkItem(XLinkResults results, Uri uriBase, string sUri)
            {
                this.results = results;
                // The address is fixed here and has no setter, so the NormalizedString key of a
                // registered item cannot drift after registration.
                this.uri = GetUri(uriBase, sUri);
            }

            /// <summary>
            /// Results accessor
            /// </summary>
            public XLinkResults Results
            {
                get { return results; }
            }

            /// <summary>
            /// If item is http
            /// </summary>
            public bool IsHttp()
            {
                // Delegates to the static check on this item's own address.
                return IsHttp(this.Address);
            }

            /// <summary>
            /// If uri is http
            /// </summary>
            public static bool IsHttp(Uri uri)
            {
                // The case-insensitive match is against "http" only, so https, mailto and other
                // schemes return false; SetItemPending and UsefulUrl drop such links.
                if (uri.Scheme == null)
                {
                    return false;
                }
                return string.Compare(uri.Scheme, Uri.UriSchemeHttp, true) == 0;
            }

            public static Uri GetUri(Uri uriBase, string sUri)
            {
                Uri uri = null;

                if (sUri != null)
                {
                    // Whitespace is trimmed first, so padded attribute values are classified and
                    // resolved like clean ones.
                    sUri = sUri.Trim();
                }
                if (sUri == null)
                {
                    // dup or nonexistent URI
                    uri = uriBase;
                }
                else if (AbsoluteUri(sUri))
                {
                    // Absolute links skip all path handling; unlike relative links they keep any
                    // #fragment, which then becomes part of the item's key.
                    uri = new Uri(sUri);
                }
                else
                {
                    // remove trailing fragment (#fragment)
                    int iFrag = sUri.IndexOf('#');
                    if (iFrag >= 0)
                    {
                        sUri = sUri.Substring(0, iFrag);
                    }

                    // break into request (path) and params (query)
                    // create a new URI from the base and relative request
                    // make sure no relative path leakage occurs, e.g. ../x23/../
                    // (UriBuilder does handle these-yeah! no need to reimplement)
                    string[] rgsPath = sUri.Split('?');
                    // Split always returns at least one element, so sRequest is set whenever sUri
                    // is non-null; only the text between the first and second '?' becomes the
                    // query.
                    string sRequest = rgsPath.Length > 0 ? rgsPath[0] : null;
                    string sQuery = rgsPath.Length > 1 ? rgsPath[1] : null;
                    // The builder starts as a copy of the base, so scheme, host and port come from
                    // the base and only the path and query are replaced below.
                    UriBuilder uribNew = new UriBuilder(uriBase);

                    // The joined path is built from the base's path alone; the base's own query
                    // never takes part in the join.
                    string sRel0 = uriBase.AbsolutePath;

                    // When the base has no path, the request is taken as the whole path without
                    // any joining.
                    if (sRel0 == null || sRel0.Length == 0)
                    {
                        // ah geez, some folks are not setting URIs correctly
                        uribNew.Path = sRequest;
                    }
                    else if (sRequest != null && sRequest.Length > 0)
                    {
                        // now that we have something to work with..
                        if (sRequest[0] == '/')
                        {
                            // absolute path on this host
                            uribNew.Path = sRequest;
                        }
                        else
                        {
                            // UriBuilder should really be handling this.
                            // Using file-like resources will precipitate
                            // more creativity
                            int iLast = sRel0.LastIndexOf('/');
                            // When the base path does not end in '/', its last segment is
                            // inspected to decide whether it names a file or a directory.
                            if (iLast != sRel0.Length - 1)
                            {
                                string sTail = sRel0.Substring(iLast + 1);
                                // A dot in the last segment marks it as a file name; without a dot
                                // the segment is kept as a directory. Example: base /dir with
                                // "x.html" resolves to /dir/x.html, while base /dir/a.html with
                                // "x.html" also gives /dir/x.html.
                                if (sTail.Contains("."))
                                {
                                    // drop the file name, keep its directory
                                    sRel0 = sRel0.Substring(0, iLast + 1);
                                }
                                // After a file name is dropped the path already ends in '/', so
                                // this makes "//"; the Replace below collapses that back to one
                                // slash.
                                sRel0 += '/';
                            }
                            string sRel1 = sRel0 + sRequest;

                            // Every "//" in the joined path becomes "/", including any in the
                            // relative request. Example: "/dir//img/a.png" becomes
                            // "/dir/img/a.png".
                            uribNew.Path = sRel1.Replace("//", "/");
                        }
                    }
                    // Always assigned, so the result carries the link's own query, and a link
                    // without '?' assigns null, which clears the query taken over from the base.
                    uribNew.Query = sQuery;
                    XLinkChecker.TraceLine(string.Format("XLinkItem: combine '{0}' with '{1}' = '{2}'",
                        uriBase, sUri, uribNew.Uri));
                    // The builder's Uri is the returned address; the fragment removed above never
                    // reaches it.
                    uri = uribNew.Uri;
                }
                return uri;
            }

            /// <summary>
            /// Reports on the stored address; addresses from GetUri are built from a base or parsed
            /// as absolute.
            /// </summary>
            public bool IsAbsolute
            {
                get { return uri.IsAbsoluteUri; }
            }

            public bool IsDifferentRootOld()
            {
                string sBase = results.UriBase.ToString();
                string sUri = uri.ToString();
                return string.Compare(sBase, 0, sUri, 0, sBase.Length, results.FoldCase) != 0;
            }

            private string TrimUri(string sUri)
            {
                if (sUri[sUri.Length - 1] == '/')
                {
                    return sUri.Substring(0, sUri.Length - 1);
                }
                else
                {
                    return sUri;
                }
            }

            /// <summary>
            /// Decides whether a link is outside the crawl's root; ItemProcess parses only pages
            /// for which this is false. With bLimitToURL the address must start with the whole base
            /// URL. Otherwise only scheme and host must match.
            /// </summary>
            public bool IsDifferentRoot(bool bLimitToURL)
            {
                bool bSame = false;

                if (bLimitToURL)
                {
                    string sBase = TrimUri(results.UriBase.AbsoluteUri);
                    string sUri = TrimUri(uri.ToString());
                    bSame = string.Compare(sUri, 0, sBase, 0, sBase.Length, results.FoldCase) == 0;
                }
                else
                {
                    string sUri = uri.ToString();
                    string sBase = results.UriBase.AbsoluteUri;
                    string sAP = results.UriBase.AbsolutePath;
                    if (sAP != null && sAP.Length > 0 && sBase.EndsWith(sAP))
                    {
                        sBase = sBase.Substring(0, sBase.Length - sAP.Length + 1);
                    }
                    bSame = string.Compare(sBase, 0, sUri, 0, sBase.Length, results.FoldCase) == 0;
                }
                return !bSame;
            }

            /// <summary>
            /// ContentLocation holds the getter's final URL after the request. The item counts as
            /// relocated only if that URL parses and differs from Address by Uri equality; this is
            /// a value comparison, not a reference comparison.
            /// </summary>
            public bool IsRelocated(out Uri uriRelocated)
            {
                uriRelocated = null;
                if (ContentLocation == null)
                {
                    return false;
                }
                if (!Uri.TryCreate(ContentLocation, UriKind.RelativeOrAbsolute, out uriRelocated))
                {
                    return false;
                }
                bool bRelocated = Address != uriRelocated;
                return bRelocated;
            }

            /// <summary>
            /// True if the string is an absolute URI
            /// </summary>
            private static bool AbsoluteUri(string sUri)
            {
                // A string that cannot be parsed returns false and is handled by GetUri's relative
                // branch instead of being rejected.
                Uri uri;
                if (!Uri.TryCreate(sUri, UriKind.RelativeOrAbsolute, out uri))
                {
                    return false;
                }
                return uri.IsAbsoluteUri;
            }

            /// <summary>
            /// Set only by SetContentType, so an item stays Unknown until a request reports a
            /// content type; Any is a query value that ItemList treats as matching every item.
            /// </summary>
            public enum EType
            {
                Unknown = 0,
                /// <summary>
                /// web page; where we can parse links
                /// </summary>
                WebPage = 0x0001,
                /// <summary>
                /// video, document, image, etc; not worth parsing, but perhaps just 'live'
                /// </summary>
                MimeItem = 0x0002,
                /// <summary>
                /// For queries (so we don't get confused)
                /// </summary>
                Any = WebPage | MimeItem
            } // end of enum EType

            /// <summary>
            /// Result type
            /// </summary>
            private EType et;
            /// <summary>
            /// Only WebPage items are ever handed to ItemParse.
            /// </summary>
            public EType ItemType
            {
                get { return et; }
            }

            /// <summary>
            /// Uri of this item (link to)
            /// </summary>
            private Uri uri;
            public Uri Address
            {
                get { return uri; }
            }

            /// <summary>
            /// Optional text associated with the address, if its type is WebPage.
            /// </summary>
            private string sText;
            /// <summary>
            /// The setter keeps the TextAvailable flag in step: assigning null clears it and any
            /// other value sets it.
            /// </summary>
            public string Text
            {
                get { return sText; }
                internal set
                {
                    sText = value;
                    TextAvailable = sText != null;
                }
            }

            /// <summary>
            /// Starts as NotFound, so an item that was never requested reports NotFound, not a
            /// success code.
            /// </summary>
            private HttpStatusCode status = HttpStatusCode.NotFound;

            /// <summary>
            /// Exception raised while checking the item
            /// </summary>
            private Exception ex;
            public Exception Exception
            {
                get { return ex; }
                // The ProcessingException flag follows the stored exception; ItemProcess assigns
                // null before a GET so that only the GET's outcome decides the flag.
                set { ex = value; ToggleStatus(EStatus.ProcessingException, value != null); }
            }

            /// <summary>
            /// Status flags
            /// </summary>
            [Flags]
            public enum EStatus
            {
                None = 0,
                /// <summary>
                /// Flags are combined bit by bit; every accessor below reads and writes them
                /// through the lock-protected helpers, because worker threads and the owning thread
                /// touch the same item.
                /// </summary>
                Registered = 0x0001,
                Processed = 0x0002,
                Verified = 0x0004,
                Completed = 0x0008,
                Parsed = 0x0010,
                Relocated = 0x0020,
                Excluded = 0x0040,
                TextAvailable = 0x0080,
                ContentType = 0x0100,
                ContentLength = 0x0200,
                ContentLocation = 0x0400,
                ContentEncoding = 0x0800,
                CharacterSet = 0x1000,
                ProcessingException = 0x2000,
                AccessFailure = 0x4000
            } // end of enum EStatus

            /// <summary>
            /// Current status
            /// </summary>
            private EStatus eStatus;
            /// <summary>
            /// Reads under the same lock as ToggleStatus, so callers never see a partly applied
            /// multi-bit change.
            /// </summary>
            public EStatus Status
            {
                get 
                {
                    lock (this)
                    {
                        return eStatus;
                    }
                }
            }

            /// <summary>
            /// state manager
            /// </summary>
            private EStatus ToggleStatus(EStatus estChange, bool bSet)
            {
                // Clears bits by first setting them and then subtracting, which cannot borrow into
                // other bits. Example: status 0x0005, clear 0x0004: the OR leaves 0x0005, the
                // subtraction gives 0x0001. Without the OR, clearing an unset bit would corrupt
                // the value. Returns the status as it stands afterwards.
                EStatus estReturn;
                lock (this)
                {
                    this.eStatus |= estChange;
                    if (!bSet)
                    {
                        this.eStatus -= estChange;
                    }
                    estReturn = this.eStatus;
                }
                return estReturn;
            }

            /// <summary>
            /// state manager
            /// </summary>
            private bool TestStatus(EStatus estTest)
            {
                bool bStatus;
                lock (this)
                {
                    // True only when every bit in the mask is set; a mask of None is always true.
                    bStatus = ((estTest & this.eStatus) == estTest);
                }
                return bStatus;
            }

            /// <summary>
            /// set state if possible
            /// </summary>
            private bool TestSetStatus(EStatus estSet)
            {
                // Test-and-set under the item lock: exactly one caller receives true, the one that
                // actually set the bits. SetProcessedIf relies on this so that one thread alone
                // queues each item.
                bool bSet;
                lock (this)
                {
                    if ((estSet & this.eStatus) == estSet)
                    {
                        bSet = false;
                    }
                    else
                    {
                        this.eStatus |= estSet;
                        bSet = true;
                    }
                }
                return bSet;
            }

            /// <summary>
            /// Accessors for derived predicates
            /// </summary>
            public bool Verified
            {
                get { return TestStatus(EStatus.Verified); }
                // A Verified write also sets AccessFailure to the opposite value, so after any
                // request exactly one of the two flags is set.
                internal set { ToggleStatus(EStatus.Verified, value); ToggleStatus(EStatus.AccessFailure, !value); }
            }

            internal bool Registered
            {
                get { return TestStatus(EStatus.Registered); }
                // Written only by XLinkResults.Register while it holds the results lock, and only
                // for the instance stored in the index.
                set { ToggleStatus(EStatus.Registered, value); }
            }

            public bool Processed
            {
                get { return TestStatus(EStatus.Processed); }
                internal set { ToggleStatus(EStatus.Processed, value); }
            }

            public bool Completed
            {
                get { return TestStatus(EStatus.Completed); }
                internal set { ToggleStatus(EStatus.Completed, value); }
            }

            public bool Parsed
            {
                get { return TestStatus(EStatus.Parsed); }
                internal set { ToggleStatus(EStatus.Parsed, value); }
            }

            public bool Relocated
            {
                get { return TestStatus(EStatus.Relocated); }
                internal set { ToggleStatus(EStatus.Relocated, value); }
            }

            public bool Excluded
            {
                get { return TestStatus(EStatus.Excluded); }
                internal set { ToggleStatus(EStatus.Excluded, value); }
            }

            public bool TextAvailable
            {
                get { return TestStatus(EStatus.TextAvailable); }
                internal set { ToggleStatus(EStatus.TextAvailable, value); }
            }

            /// <summary>
            /// Index entry matched (last one only)
            /// </summary>
            private int iExcludedByEntry = -1;
            /// <summary>
            /// Reports -1 whenever the Excluded flag is clear, whatever index was stored last.
            /// </summary>
            public int ExcludedByEntry
            {
                get
                {
                    if (! Excluded)
                    {
                        return -1;
                    }
                    return iExcludedByEntry;
                }
            }

            /// <summary>
            /// A negative index clears Excluded as well as storing -1, so one call both records and
            /// withdraws an exclusion.
            /// </summary>
            internal void SetExcludedByEntry(int iEntryExcluded)
            {
                iExcludedByEntry = iEntryExcluded;
                Excluded = iEntryExcluded >= 0;
            }

            /// <summary>
            /// Returns true only to the first caller; Start and SetItemPending queue an item only
            /// on true, which keeps each item from being fetched twice.
            /// </summary>
            public bool SetProcessedIf()
            {
                return TestSetStatus(EStatus.Processed); 
            }

            /// <summary>
            /// Content type
            /// </summary>
            private string sContentType;
            public string ContentType
            {
                get { return sContentType; }
            }

            /// <summary>
            /// Content length
            /// </summary>
            private int cbLength = -1;
            public int ContentLength
            {
                get { return cbLength; }
                // Negative means unknown: the field starts at -1 and the ContentLength flag is set
                // only for values of 0 or more.
                internal set { cbLength = value; ToggleStatus(EStatus.ContentLength, value >= 0); }
            }

            /// <summary>
            /// Character set
            /// </summary>
            private string sCharSet ;
            public string CharacterSet
            {
                get { return sCharSet; }
                // The flag is set only for a non-empty character set; null or empty clears it.
                internal set { sCharSet = value; ToggleStatus(EStatus.CharacterSet, !string.IsNullOrEmpty(value)); }
            }

            /// <summary>
            /// Http Status
            /// </summary>
            public HttpStatusCode StatusCode
            {
                get { return status; }
                // Written after every HEAD and GET, and after a parse failure it holds
                // ExpectationFailed, not the server's code.
                internal set { status = value; }
            }

            /// <summary>
            /// Classification is a case-insensitive search for "html". Examples: "text/html;
            /// charset=utf-8" gives WebPage, "application/xhtml+xml" also gives WebPage,
            /// "image/png" gives MimeItem, and null or empty gives Unknown. A later request
            /// overwrites the type recorded by an earlier one.
            /// </summary>
            public void SetContentType(string sContent)
            {
                sContentType = sContent;
                ToggleStatus(EStatus.ContentType, !string.IsNullOrEmpty(sContent));
                if (sContentType == null || sContent.Length == 0)
                {
                    et = EType.Unknown;
                }
                else if (sContentType.ToLower().IndexOf("html") >= 0)
                {
                    et = EType.WebPage;
                }
                else
                {
                    et = EType.MimeItem;
                }
            }

            /// <summary>
            /// Alterate content location
            /// </summary>
            private string sContentLocation;

            public string ContentLocation
            {
                get { return sContentLocation; }
                // The ContentLocation flag follows whether a value is present; IsRelocated reads
                // the value after a GET.
                internal set { sContentLocation = value; ToggleStatus(EStatus.ContentLocation, value != null); }
            }

            /// <summary>
            /// The address string is what all comparers and index keys are built from; the object's
            /// default ToString is used only when there is no address.
            /// </summary>
            public override string ToString()
            {
                if (Address == null)
                {
                    return base.ToString();
                }
                return Address.ToString();
            }

            /// <summary>
            /// Produces the index key for xliDict and pair keys, lowercased when FoldCase is on.
            /// FoldCase should be fixed before items are registered, since keys stored earlier are
            /// not recomputed.
            /// </summary>
            public string NormalizedString()
            {
                string sNormalized = ToString();
                if (Results.FoldCase)
                {
                    sNormalized = sNormalized.ToLower();
                }
                return sNormalized;
            }

        } // end of class XLinkItem

        /// <summary>
        /// List of XLinkItems
        /// </summary>
        public class XLinkItemList : List<XLinkItem>
        {
            public XLinkItemList()
            {
            }

        } // end of class XLinkItemList

        /// <summary>
        /// Index structure using two XLinkItems as key
        /// </summary>
        public class XLinkPair
        {
            /// <summary>
            /// Both ends are expected to be the canonical registered instances, because equality
            /// and hashing below go by reference.
            /// </summary>
            private XLinkChecker.XLinkItem xliFrom;
            private XLinkChecker.XLinkItem xliTo;

            /// <summary>
            /// Create pair item
            /// </summary>
            /// <param name="xliFrom">from link</param>
            /// <param name="xliTo">to link</param>
            public XLinkPair(XLinkChecker.XLinkItem xliFrom, XLinkChecker.XLinkItem xliTo)
            {
                this.xliFrom = xliFrom;
                this.xliTo = xliTo;
            }

            /// <summary>
            /// Link from
            /// </summary>
            public XLinkChecker.XLinkItem LinkFrom
            {
                get { return xliFrom; }
            }

            /// <summary>
            /// Link to
            /// </summary>
            public XLinkChecker.XLinkItem LinkTo
            {
                get { return xliTo; }
            }

            /// <summary>
            /// If the link is a root
            /// </summary>
            public bool Root
            {
                // A pair whose two ends are the same object is a root; Start creates exactly such
                // a pair for the base item.
                get { return Object.ReferenceEquals(xliFrom, xliTo); }
            }

            /// <summary>
            /// Given or reversed key, based on LinkFrom and LinkTo
            /// </summary>
            private string Key(bool bReversed)
            {
                string sFrom = xliFrom.NormalizedString();
                string sTo = xliTo.NormalizedString();
                // a separator prevents an ambiguous concatenation; [][] works
                return string.Format(bReversed ? "[{1}][{0}]" : "[{0}][{1}]", sFrom, sTo);
            }

            public override string ToString()
            {
                return Key(false);
            }

            /// <summary>
            /// Equality is by identity of both ends, not by address text; this works only because
            /// Register hands out one canonical instance per normalized address.
            /// </summary>
            public override bool Equals(object obj)
            {
                XLinkPair xlp = obj as XLinkPair;
                return xlp != null &&
                    Object.ReferenceEquals(xliFrom, xlp.xliFrom) &&
                    Object.ReferenceEquals(xliTo, xlp.xliTo);
            }

            public override int GetHashCode()
            {
                // XLinkItem does not override GetHashCode, so this combines identity hashes,
                // consistent with Equals; (a,b) and (b,a) hash alike but stay unequal.
                return xliFrom.GetHashCode() ^ xliTo.GetHashCode();
            }

        } // end of class XLinkPair

        /// <summary>
        /// List of XLinkPairs
        /// </summary>
        public class XLinkPairList : List<XLinkPair>
        {
            public XLinkPairList()
            {
            }

        } // end of class XLinkPairList

        /// <summary>
        /// Comparer for XLinkItem
        /// </summary>
        public class XLinkItemComparer : IComparer<XLinkChecker.XLinkItem>
        {
            /// <summary>
            /// Comparer
            /// </summary>
            public static int Compare(XLinkChecker.XLinkItem x, XLinkChecker.XLinkItem y)
            {
                // Culture-sensitive comparison of address strings; whether case is ignored is
                // taken from x's results only.
                string sx = x.ToString();
                string sy = y.ToString();
                return string.Compare(sx, sy, x.Results.FoldCase);
            }
            #region IComparer<XLinkChecker.XLinkItem> Members

            /// <summary>
            /// The explicit interface member forwards to the static method, so an instance can be
            /// passed to List.Sort.
            /// </summary>
            int IComparer<XLinkChecker.XLinkItem>.Compare(XLinkChecker.XLinkItem x, XLinkChecker.XLinkItem y)
            {
                return Compare(x, y);
            }

            #endregion
        } // end of class XLinkItemComparer

        /// <summary>
        /// Comparer for XLinkPair
        /// </summary>
        public class XLinkPairComparer : IComparer<XLinkPair>
        {
            /// <summary>
            /// When true, pairs are ordered by their LinkTo end first and by their LinkFrom end
            /// second.
            /// </summary>
            public bool bReversed;

            public XLinkPairComparer(bool bReversed)
            {
                this.bReversed = bReversed;
            }

            #region IComparer<XLinkPair> Members

            /// <summary>
            /// For reversed order, swapped copies are built so that the same from-then-to logic can
            /// be reused; the pairs being sorted are left untouched.
            /// </summary>
            int IComparer<XLinkPair>.Compare(XLinkPair x, XLinkPair y)
            {
                if (bReversed)
                {
                    x = new XLinkPair(x.LinkTo, x.LinkFrom);
                    y = new XLinkPair(y.LinkTo, y.LinkFrom);
                }
                int iResult = XLinkItemComparer.Compare(x.LinkFrom, y.LinkFrom);
                if (iResult == 0)
                {
                    iResult = XLinkItemComparer.Compare(x.LinkTo, y.LinkTo);
                }
                return iResult;
            }

            #endregion
        } //end of class XLinkPairComparer

        /// <summary>
        /// Dictionary for XLinkItem indexed by string
        /// </summary>
        public class XLinkItemDict : Dictionary<string, XLinkChecker.XLinkItem>
        {
            /// <summary>
            /// Keys are NormalizedString values and values are the canonical items; XLinkResults
            /// fills it through Register.
            /// </summary>
            public XLinkItemDict() : base()
            {
            }

        } // end of class XLinkItemDict

        /// <summary>
        /// Dictionary for XLinkPair indexed by XLinkPair
        /// </summary>
        public class XLinkPairDict : Dictionary<XLinkPair, XLinkPair>
        {
            /// <summary>
            /// Each pair is stored as its own key, so a lookup with a freshly built candidate
            /// returns the stored canonical pair.
            /// </summary>
            public XLinkPairDict()
                : base()
            {
            }

        } // end of class XLinkPairDict

        /// <summary>
        /// Overall result summary
        /// </summary>
        public struct XResultSummary
        {
            public int cRegistrations;
            public int cVerified;
            public int cExcluded;
            public int cPagesParsed;

            /// <summary>
            /// True when every registered item is either verified or excluded. Example: 10
            /// registrations, 8 verified and 2 excluded gives true; one item still unverified would
            /// make it false.
            /// </summary>
            public bool Success
            {
                get
                {
                    return cRegistrations == (cVerified + cExcluded);
                }
            }

        } // end of struct XResultSummary

        /// <summary>
        /// Necessary results for output and further computation; arrangement
        /// with respect to Uris and pairs of Uris.
        /// </summary>
        public class XLinkResults
        {
            /// <summary>
            /// Registration counts items actually stored; RegistrationRequest counts every lookup
            /// for an unregistered instance. Pair and PairRequest do the same for pairs. All four
            /// change only under lock(this).
            /// </summary>
            private int cRegistration;
            private int cRegistrationRequest;
            private int cPair;
            private int cPairRequest;

            /// <summary>
            /// Internal, so results are created by the checker's Init, one set per checker.
            /// </summary>
            internal XLinkResults(Uri uriBase)
            {
                this.uriBase = uriBase;
            }

            /// <summary>
            /// Starting point for linkage
            /// </summary>
            private Uri uriBase;
            public Uri UriBase
            {
                get { return uriBase; }
            }

            /// <summary>
            /// True if case should be folded in index
            /// </summary>
            private bool bFoldCase;
            public bool FoldCase
            {
                get { return bFoldCase; }
                // Because keys are derived from this value, it should be set before any item is
                // registered.
                internal set { bFoldCase = value; }
            }

            /// <summary>
            /// The single source of canonical items: normalized address maps to the one instance
            /// shared by every pair.
            /// </summary>
            private XLinkItemDict xliDict = new XLinkItemDict();
            private XLinkPairDict xlpDictForward = new XLinkPairDict();

            /// <summary>
            /// True to limit linking to host and path in URL (domain and directories)
            /// </summary>
            private bool bLimitToURL = true;
            public bool LimitToURL
            {
                get { return bLimitToURL; }
                // Read by ItemProcess on worker threads through IsDifferentRoot to decide which
                // pages are fetched and parsed.
                internal set { bLimitToURL = value; }
            }

            public int Registrations
            {
                get 
                {
                    // The counters are read under the same lock that Register and Add use to
                    // change them.
                    lock (this)
                    {
                        return cRegistration;
                    }
                }
            }

            public int RegistrationRequests
            {
                get
                {
                    lock (this)
                    {
                        return cRegistrationRequest;
                    }
                }
            }

            public int Pairs
            {
                get
                {
                    lock (this)
                    {
                        return cPair;
                    }
                }
            }

            public int PairRequests
            {
                get
                {
                    lock (this)
                    {
                        return cPairRequest;
                    }
                }
            }

            /// <summary>
            /// Pages parsed (actual)
            /// </summary>
            private int cPagesParsed;
            public int PagesParsed
            {
                get
                {
                    lock (this)
                    {
                        return cPagesParsed;
                    }
                }
            }

            /// <summary>
            /// Several worker threads may parse pages at once, so the increment is locked.
            /// </summary>
            internal void BumpPagesParsed()
            {
                lock (this)
                {
                    cPagesParsed++;
                }
            }

            // create a registered XLinkItem
            internal XLinkItem MakeItem(Uri uri)
            {
                // The returned instance may not be the one constructed here: if the address is
                // already registered, the existing item comes back and the new one is dropped.
                XLinkItem xli = Register(new XLinkItem(this, uri));
                return xli;
            }

            // create a registered XLinkItem
            internal XLinkItem MakeItem(Uri uri, string sUrl)
            {
                // Resolves sUrl against uri through GetUri before registering, so relative
                // attribute values become full addresses.
                XLinkItem xli = Register(new XLinkItem(this, uri, sUrl));
                return xli;
            }

            /// <summary>
            /// Filters by exact type unless Any is given, then sorts by address; the dictionary is
            /// walked without taking the results lock.
            /// </summary>
            public XLinkItemList ItemList(XLinkItem.EType et)
            {
                XLinkItemList xlilst = new XLinkItemList();
                foreach (XLinkItem xi in xliDict.Values)
                {
                    if (et == XLinkItem.EType.Any ||
                        et == xi.ItemType)
                    {
                        xlilst.Add(xi);
                    }
                }
                xlilst.Sort(new XLinkItemComparer());
                return xlilst;
            }

            /// <summary>
            /// Generate summary status
            /// </summary>
            public XResultSummary Summary()
            {
                // Counts are taken under the results lock, while each flag is read under its
                // item's own lock; cExcluded starts at zero because the struct is newly created.
                XResultSummary xrs;
                xrs = new XResultSummary();
                lock (this)
                {
                    xrs.cRegistrations = xrs.cVerified = 0;
                    xrs.cPagesParsed = cPagesParsed;
                    foreach (XLinkItem xi in xliDict.Values)
                    {
                        xrs.cRegistrations++;
                        if (xi.Verified)
                        {
                            xrs.cVerified++;
                        }
                        if (xi.Excluded)
                        {
                            xrs.cExcluded++;
                        }
                    }
                }
                return xrs;
            }

            /// <summary>
            /// Linkage
            /// </summary>
            public XLinkItemList ItemLinkageList(XLinkItem xliItem, bool bReversed, bool bIncludeRoot)
            {
                // Forward mode lists the items this item links to; reversed mode lists the items
                // linking to it. The self root pair is left out unless bIncludeRoot is true.
                XLinkItemList itl = new XLinkItemList();
                foreach (XLinkPair xp in PairEnumerator(xliItem, bReversed))
                {
                    if (!xp.Root || bIncludeRoot)
                    {
                        XLinkItem xliUse = bReversed ? xp.LinkFrom : xp.LinkTo;
                        itl.Add(xliUse);
                    }
                }
                itl.Sort(new XLinkItemComparer());
                return itl;
            }

            /// <summary>
            /// A linear scan over all pairs, matching the chosen end by reference. The scan is lazy
            /// and unlocked, so it runs during the caller's loop.
            /// </summary>
            public IEnumerable<XLinkPair> PairEnumerator(XLinkItem xli, bool bReversed)
            {
                foreach (XLinkPair xlp in xlpDictForward.Values)
                {
                    XLinkItem xliFrom = bReversed ? xlp.LinkTo : xlp.LinkFrom;
                    if (Object.ReferenceEquals(xli, xliFrom))
                    {
                        yield return xlp;
                    }
                }
            }

            public XLinkPairList PairLinkageList(XLinkItem xliItem, bool bReversed)
            {
                // Same selection as ItemLinkageList but keeps whole pairs, sorted with the same
                // direction flag.
                XLinkPairList xplst = new XLinkPairList();
                foreach (XLinkPair xp in PairEnumerator(xliItem, bReversed))
                {
                    xplst.Add(xp);
                }
                xplst.Sort(new XLinkPairComparer(bReversed));
                return xplst;
            }

            public XLinkPairList SortedPairCollection(bool bReversed)
            {
                // Copies every stored pair and sorts them; reversed order groups the pairs by
                // their target.
                XLinkPairList xplst = new XLinkPairList();
                foreach (XLinkPair xp in xlpDictForward.Values)
                {
                    xplst.Add(xp);
                }
                xplst.Sort(new XLinkPairComparer(bReversed));
                return xplst;
            }

            /// <summary>
            /// Item registrar: no pairs allowed
            /// </summary>
            internal XLinkItem Register(XLinkItem xli)
            {
                // Always stores unknown items, so callers get back a registered canonical instance
                // and never null.
                return Register(xli, true);
            }

            protected XLinkItem Register(XLinkItem xli, bool bStore)
            {
                if (xli.Registered)
                {
                    return xli;
                }
                string sAddr = xli.NormalizedString();

                XLinkItem xliUse = null;
                lock (this)
                {
                    XLinkItem xliFound = null;
                    if (xliDict.TryGetValue(sAddr, out xliFound))
                    {
                        // i found it for you wholesale
                        xliUse = xliFound;
                    }
                    else if (bStore)
                    {
                        xliDict[sAddr] = xli;
                        xliUse = xli;
                        xliUse.Registered = true;
                        cRegistration++;
                    }
                    cRegistrationRequest++;
                }
                return xliUse;
            }

            // find an existing pair of registered items; if there is none, return null
            // and hand out a new candidate pair
            internal XLinkPair Find(XLinkItem xliFrom, XLinkItem xliTo, out XLinkPair xpairTemp)
            {
                // Both ends are registered first so the candidate holds canonical instances; on a
                // hit the candidate is discarded and the stored pair returned, on a miss null is
                // returned and the candidate is left for the caller. Find takes no lock of its
                // own; Add holds the results lock around it, and Register's lock on the same
                // object re-enters.
                xpairTemp = new XLinkPair(Register(xliFrom), Register(xliTo));
                XLinkPair xlpUse = null;
                if (xlpDictForward.TryGetValue(xpairTemp, out xlpUse))
                {
                    xpairTemp = null;
                }
                return xlpUse;
            }

            internal XLinkPair Add(XLinkItem xliFrom, XLinkItem xliTo)
            {
                // if existing is not found, add and return new
                XLinkPair xlpUse = null;
                // Lookup and insert happen in one critical section, so two threads adding the same
                // pair cannot both insert; Dictionary.Add would throw on the second.
                lock(this)
                {
                    XLinkPair xlpTemp = null;
                    xlpUse = Find(xliFrom, xliTo, out xlpTemp);
                    if (xlpUse == null)
                    {
                        xlpUse = xlpTemp;
                        // The candidate goes in as both key and value, so later finds return this
                        // same object.
                        xlpDictForward.Add(xlpUse, xlpUse);
                        TraceLine(string.Format("XLinkChecker: register '{0}'", xlpUse));
                        cPair++;
                    }
                    cPairRequest++;
                }
                return xlpUse;
            }

            // add a pair with new items for each end
            internal XLinkPair Add(XLinkPair xlpair)
            {
                // The ends are passed through Register again, so a pair built from unregistered
                // items is stored with canonical ones.
                return Add(xlpair.LinkFrom, xlpair.LinkTo);
            }

            /// <summary>
            /// Audit dictionary to follow conventions
            /// </summary>
            internal bool Audit()
            {
                // Checks that every pair's ends are registered and are the exact instances stored
                // under their keys; Exhausted throws if this fails.
                foreach (XLinkPair xlp in xlpDictForward.Values)
                {
                    if (!xlp.LinkFrom.Registered ||
                        !xlp.LinkTo.Registered)
                    {
                        return false;
                    }
                    if (!AuditItem(xlp.LinkFrom))
                    {
                        return false;
                    }
                    if (!AuditItem(xlp.LinkTo))
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Audit dictionary item to follow conventions
            /// </summary>
            private bool AuditItem(XLinkItem xli)
            {
                // An item flagged Registered but missing from the index, or a different instance
                // stored under its key, fails the audit.
                if (!xli.Registered)
                {
                    return false;
                }
                // test of reference equality
                string sNormal = xli.NormalizedString();
                XLinkItem xliFound = null;
                if (!this.xliDict.TryGetValue(sNormal, out xliFound))
                {
                    return false;
                }
                return Object.ReferenceEquals(xliFound, xli);
            }

        } //end of class XLinkResults

        /// <summary>
        /// Pending / delegated link checker item
        /// </summary>
        public class XLinkPendingItem : MTDelegatedPendingItem
        {
            /// <summary>
            /// The pair being worked on: LinkTo is the item to check, and LinkFrom is where the
            /// link was found.
            /// </summary>
            public XLinkPair xlPair;

            public XLinkPendingItem(XLinkPair xlp)
            {
                this.xlPair = xlp;
            }

            public XLinkPendingItem()
            {
            }
        } //end of class XLinkPendingItem

        /// <summary>
        /// Done delegated link checker item
        /// </summary>
        public class XLinkDoneItem : MTDelegatedDoneItem
        {
            /// <summary>
            /// Carries the same pair forward to the done handler.
            /// </summary>
            public XLinkPair xlPair;

            public XLinkDoneItem(XLinkPair xlPair)
            {
                this.xlPair = xlPair;
            }

            public XLinkDoneItem()
            {
            }
        } //end of class XLinkDoneItem

        /// <summary>
        /// Delegated link checker worker
        /// </summary>
        public class XLinkCheckerWorker : MTWorker<XLinkPendingItem, XLinkDoneItem>
        {
            /// <summary>
            /// Passes the item processor, done handler, thread count and control straight to the
            /// generic worker base.
            /// </summary>
            public XLinkCheckerWorker(DelegatedItemProcessor ipr,
                DelegatedItemDone dpr, int cThread, Control ctrl)
                : base(ipr, dpr, cThread, ctrl)
            {
            }

        } //end of class XLinkCheckerWorker

        /// <summary>
        /// Worker thread object
        /// </summary>
        private XLinkCheckerWorker mtwLink;

        /// <summary>
        /// Thread-id owner
        /// </summary>
        private int cThreadIDOwner = -1;

        /// <summary>
        /// Base URI
        /// </summary>
        private Uri uriBase;

        /// <summary>
        /// Results created by worker; must be replaced if a new search is started
        /// since references to items are being merged
        /// </summary>
        private XLinkResults results;

        /// <summary>
        /// Running state
        /// </summary>
        private bool bRunning;

        /// <summary>
        /// Relaxed Xhtml parsing
        /// </summary>
        private bool bRelaxedParsing = false;

        /// <summary>
        /// Wires this checker's ItemProcess and ItemDone as the worker's handlers, with no control.
        /// </summary>
        public XLinkChecker(Uri uriBase, int cThread)
        {
            mtwLink = new XLinkChecker.XLinkCheckerWorker(ItemProcess, ItemDone, cThread, null);
            Init(uriBase);
        }

        /// <summary>
        /// The supplied worker keeps whatever handlers it was built with; this constructor does not
        /// attach ItemProcess or ItemDone.
        /// </summary>
        public XLinkChecker(Uri uriBase, XLinkChecker.XLinkCheckerWorker worker)
        {
            this.mtwLink = worker;
            Init(uriBase);
        }

        /// <summary>
        /// The caller's done handler replaces ItemDone, while ItemProcess still does the checking.
        /// </summary>
        public XLinkChecker(Uri uriBase, int cThread, Control ctrl, MTDelegator<XLinkPendingItem, 
            XLinkDoneItem>.DelegatedItemDone doneproc)
        {
            mtwLink = new XLinkChecker.XLinkCheckerWorker(ItemProcess, doneproc, cThread, ctrl);
            Init(uriBase);
        }

        // shared constructor code moved to one place
        private void Init(Uri uriBase)
        {
            // The constructing thread becomes the owner; ThreadCheck compares against this id.
            this.cThreadIDOwner = Thread.CurrentThread.ManagedThreadId;
            this.uriBase = uriBase;
            // A new results object per checker, rooted at the same base as the crawl.
            this.results = new XLinkResults(uriBase);
            mtwLink.Name = "XLinkChecker";
        }

        /// <summary>
        /// Thread-id check (not fully-fledged data integrity checker)
        /// </summary>
        private void ThreadCheck()
        {
            // Guards Start, Exhausted and Stop; any call from another thread throws instead of
            // changing running state.
            if (cThreadIDOwner != Thread.CurrentThread.ManagedThreadId)
            {
                throw new ApplicationException("attempt to change XLinkChecker state from non-owning thread");
            }
        }

        public Uri UriBase
        {
            get { return uriBase; }
        }

        /// <summary>
        /// preserve text
        /// </summary>
        protected bool bPreserveText;
        /// <summary>
        /// When set, parsed pages keep their inner text, and pages whose XHTML parse fails keep
        /// their raw response in Text.
        /// </summary>
        public bool PreserveText
        {
            get { return bPreserveText; }
            set { bPreserveText = value; }
        }

        /// <summary>
        /// Exclusion list (optional)
        /// </summary>
        protected ExclusionItemList lstExclItems;
        public ExclusionItemList Exclusions
        {
            get { return lstExclItems; }
        }

        /// <summary>
        /// Set exclusions
        /// </summary>
        public void SetExclusions(ExclusionItemList lstExclItemsNew)
        {
            // A null or empty list clears exclusions, so IsExcluded then returns false for every
            // link.
            this.lstExclItems = null;
            if (lstExclItemsNew != null && lstExclItemsNew.Count > 0)
            {
                this.lstExclItems = new ExclusionItemList();
                foreach (ExclusionItem expr in lstExclItemsNew)
                {
                    // make a copy without references
                    ExclusionItem exprNew = new ExclusionItem(expr);
                    string sInvalid;
                    // Valid is called on each copy before the copy is added to the active list.
                    exprNew.Valid(out sInvalid);
                    this.lstExclItems.Add(exprNew);
                }
            }
        }

        /// <summary>
        /// Tells whether or not a link is excluded in this run
        /// </summary>
        private bool IsExcluded(Uri uriTest, out int iEntry)
        {
            // With no exclusion list the entry is -1 and nothing is excluded; otherwise the list
            // decides, given the base URI and the case-folding setting.
            iEntry = -1;
            if (lstExclItems == null)
            {
                return false;
            }
            return lstExclItems.IsExcluded(this.UriBase, uriTest, results.FoldCase, out iEntry);
        }

        /// <summary>
        /// Control access
        /// </summary>
        protected XLinkCheckerWorker Worker
        {
            get { return mtwLink; }
        }

        /// <summary>
        /// Results of run
        /// </summary>
        public XLinkResults Results
        {
            // Throws while a run is active, so callers must wait until Stop or Exhausted has ended
            // the run before reading results.
            get 
            {
                if (this.Running)
                {
                    throw new ApplicationException("XLinkChecker: access to result not allowed while running");
                }
                return results; 
            }
        }

        /// <summary>
        /// Fold case in the index
        /// </summary>
        public bool FoldCase
        {
            get { return results.FoldCase; }
            // Proxies to results; since it changes how index keys are built, set it before Start.
            set { results.FoldCase = value; }
        }

        /// <summary>
        /// Only show links in the same URL space
        /// </summary>
        public bool LimitToURL
        {
            get { return results.LimitToURL; }
            // Proxies to results; read on worker threads for every checked item.
            set { results.LimitToURL = value; }
        }

        public int PagesParsed
        {
            get { return results.PagesParsed; }
        }

        internal void BumpPagesParsed()
        {
            // Forwards to the locked counter, since ItemParse runs on worker threads.
            results.BumpPagesParsed();
        }

        /// <summary>
        /// Accessibility
        /// </summary>
        public bool RelaxedParsing
        {
            get { return bRelaxedParsing; }
            // Copied into each parser's Relaxed setting in ItemParse.
            set { bRelaxedParsing = value; }
        }

        /// <summary>
        /// Number of registrations
        /// </summary>
        public int Registrations
        {
            // Unlike Results, this can be read during a run and takes the results lock.
            get 
            {
                if (results == null)
                {
                    return 0;
                }
                else
                {
                    return results.Registrations; 
                }
            }
        }

        /// <summary>
        /// Thread-safe state accessor
        /// </summary>
        public bool Running
        {
            get
            {
                // Locks the checker object, the same lock ChangeRunningStateIf uses.
                lock (this)
                {
                    return bRunning;
                }
            }
        }

        /// <summary>
        /// Conditional toggle may not be as nice to use publicly
        /// </summary>
        private bool ChangeRunningStateIf(bool bStateExpected)
        {
            // Flips the flag only if it currently equals the expected value and returns whether it
            // flipped; Running re-enters the same lock. Start flips false to true and Stop flips
            // true to false, so a second Stop is a no-op.
            bool bChange = false;
            lock (this)
            {
                bChange = (this.Running == bStateExpected);
                if (bChange)
                {
                    bRunning = !bStateExpected;
                }
            }
            return bChange;
        }

        /// <summary>
        /// Start the workers and prep the primary request
        /// </summary>
        public bool Start()
        {
            // Owner thread only, then refuses to start twice.
            ThreadCheck();

            if (Running)
            {
                throw new ApplicationException("XLinkChecker: already running");
            }
            // Registers the base item or returns the one already held by these results.
            XLinkItem xliStart = results.MakeItem(uriBase);
            // An earlier run on the same results already verified the base item, so nothing is
            // started and false is returned.
            if (xliStart.Verified)
            {
                return false;
            }
            if (ChangeRunningStateIf(false))
            {
                // The worker starts before anything is queued, so the first item has threads ready
                // to take it.
                Worker.Start();
                // Marks the base item processed so that links back to it found later are recorded
                // as pairs but not queued again.
                xliStart.SetProcessedIf();
                // The self pair is the root; ItemProcess checks its LinkTo, which is the base item
                // itself.
                XLinkPair xlp1st = results.Add(xliStart, xliStart);
                Worker.PutPending(new XLinkPendingItem(xlp1st));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether workers are out of pending jobs and hence at a natural, temporary hiatus
        /// </summary>
        public bool Exhausted()
        {
            // Owner thread only, and only during a run.
            ThreadCheck();
            if (!Running)
            {
                throw new ApplicationException("XLinkChecker: not running");
            }
            if (!Worker.Exhausted())
            {
                return false;
            }
            // must tell workers to stop--they will otherwise show exhaustion because nobody
            // is putting work into the pipeline.
            string sMessage = string.Format("XLinkChecker exhausted: item registrations: {0}/{1}; pair registrations {2}/{3}",
                results.Registrations, results.RegistrationRequests, results.Pairs, results.PairRequests);
            Trace.WriteLine(sMessage);
            // Stopping first also clears Running, which the Results property below requires.
            Stop();
            // The index is audited after every run that ends this way; a broken invariant throws
            // here.
            if (! Results.Audit())
            {
                throw new ApplicationException("XLinkChecker: Results dictionary incorrect after collection");
            }
            return true;
        }

        /// <summary>
        /// Number of items (if any) in progress
        /// </summary>
        public int InProgress()
        {
            // counts include dequeued items still being processed
            return Worker.PendingAndInProcessCount();
        }

        /// <summary>
        /// Exceptions (if any) passed by the worker front/done proc.
        /// </summary>
        public int WorkerProcessingExceptions()
        {
            // Reports the worker's own count of exceptions from its processing and done handlers.
            return Worker.ProcessingExceptions;
        }

        /// <summary>
        /// Ends any still-running work
        /// </summary>
        public void Stop()
        {
            // Owner thread only; Worker.Stop is called only when this call actually moved the
            // state from running to stopped.
            ThreadCheck();
            if (ChangeRunningStateIf(true))
            {
                Worker.Stop();
            }
        }

        /// <summary>
        /// Delegated getter
        /// </summary>
        protected virtual XLinkDoneItem ItemProcess(XLinkPendingItem xitemPend)
        {
            // Runs on a worker thread. A stopped session returns null so that no done item is
            // produced.
            if (!this.Running)
            {
                return null;
            }
            XLinkDoneItem dnDone = new XLinkDoneItem(xitemPend.xlPair);
            XLinkItem xliTest = xitemPend.xlPair.LinkTo;
            // this will verify the link itself
            ItemHeadRequest(xliTest);
            // Same-root items may be fetched and parsed; other items are only checked. LimitToURL
            // chooses how the root is measured.
            bool bGetRequest = !xliTest.IsDifferentRoot(LimitToURL);
            bool bTestPage = false;
            // The HEAD status decides whether a GET follows. OK leads to a GET only for same-root
            // web pages. The listed error codes always lead to a GET, because some servers reject
            // HEAD but serve GET; a HEAD returning 405, for example, can still end verified. Every
            // other status ends with the HEAD result alone.
            switch (xliTest.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    // only web pages under the same root are fetched and parsed
                    bTestPage = xliTest.ItemType == XLinkItem.EType.WebPage && bGetRequest;
                    break;
                case System.Net.HttpStatusCode.NotFound:
                case System.Net.HttpStatusCode.Forbidden:
                case System.Net.HttpStatusCode.InternalServerError:
                case System.Net.HttpStatusCode.ServiceUnavailable:
                case System.Net.HttpStatusCode.MethodNotAllowed:
                    bTestPage = true;
                    break;
            }
            if (bTestPage)
            {
                // Clears the HEAD's exception so the GET's result alone decides the item's
                // exception and ProcessingException flag.
                xliTest.Exception = null;
                // Parsing is allowed only for same-root items, even when the GET is retrying after
                // an error status.
                ItemGetRequest(xliTest, bGetRequest);
            }
            // If Stop happened during the requests, the item is not marked Completed and no done
            // item is returned.
            if (!Running)
            {
                return null;
            }
            xliTest.Completed = true;
            return dnDone;
        }

        /// <summary>
        /// Verifies that the address exists without fetching the body. On success it records
        /// content type, final URL and character set; on failure the getter's error text becomes
        /// the item's exception. Length, status and Verified are written in both cases.
        /// </summary>
        protected bool ItemHeadRequest(XLinkItem xliItem)
        {
            // No gzip for HEAD, since no body is read.
            XLinkHttpGetter hget = new XLinkHttpGetter(false);
            HttpGet.GetResult hgr = new HttpGet.GetResult();
            if (this.HttpTimeoutMS > 0)
            {
                hgr.iRwTimeoutMS = HttpTimeoutMS;
            }
            hgr.sUrl = xliItem.Address.ToString();
            bool bVerified = false;
            try
            {
                TraceLine(string.Format("XLinkChecker: HEAD '{0}'", xliItem.Address));
                hget.Method = "HEAD"; // no GET page;just verify existence
                if (hget.GetPage(hgr))
                {
                    bVerified = true;
                    xliItem.SetContentType(hgr.sContentType);
                    xliItem.ContentLocation = hgr.sUrlFinal;
                    xliItem.CharacterSet = hgr.sCharSet;
                }
                else
                {
                    // Throwing into the local catch sends a failed GetPage and a thrown error down
                    // the same path.
                    throw new Exception(hgr.sError);
                }
            }
            catch (Exception ex)
            {
                bVerified = false;
                xliItem.Exception = ex;
            }
            xliItem.ContentLength = hgr.cbContentLength;
            xliItem.StatusCode = hgr.status;
            xliItem.Verified = bVerified;
            return bVerified;
        }

        /// <summary>
        /// Fetches the body with gzip enabled and optionally parses it. A relocated web page is not
        /// parsed; its final address is registered and queued as a link from this item. An XHTML
        /// parse failure is recorded as ExpectationFailed. Length, status and Verified are written
        /// after the try in every case, overwriting the HEAD's values.
        /// </summary>
        protected void ItemGetRequest(XLinkItem xliItem, bool bParse)
        {
            XLinkHttpGetter hget = new XLinkHttpGetter(true);
            HttpGet.GetResult hgr = new HttpGet.GetResult();
            // set the timeout
            if (this.HttpTimeoutMS > 0)
            {
                hgr.iRwTimeoutMS = HttpTimeoutMS;
            }
            hgr.sUrl = xliItem.Address.ToString();
            bool bVerified = false;
            try
            {
                // add accept-language to emulate a user override
                hget.AdditionalRequestHeaders.Add("Accept-Language", "en-us");
                TraceLine(string.Format("XLinkChecker: GET '{0}'", xliItem.Address));
                if (hget.GetPage(hgr))
                {
                    bVerified = true;
                    xliItem.SetContentType(hgr.sContentType);
                    xliItem.ContentLocation = hgr.sUrlFinal;
                    xliItem.CharacterSet = hgr.sCharSet;
                    if (bParse)
                    {
                        if (xliItem.ItemType == XLinkItem.EType.WebPage)
                        {
                            Uri uriRelocated;
                            if (xliItem.IsRelocated(out uriRelocated))
                            {
                                TraceLine(string.Format("XLinkChecker (GET): redirection '{0}' --> '{1}'", 
                                    hgr.sUrl, hgr.sUrlFinal));
                                // The original item is marked relocated and its links are not
                                // collected; the new address goes through the normal queueing,
                                // including the processed and exclusion checks.
                                xliItem.Relocated = true;
                                XLinkItem xliRelocated = results.MakeItem(uriRelocated);
                                SetItemPending(xliItem, xliRelocated);
                            }
                            else
                            {
                                // Parse errors thrown from here are caught below and recorded on
                                // this item.
                                ItemParse(xliItem, hgr.sResult);
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception(hgr.sError);
                }
            }
            catch (XHTMLParserException ex)
            {
                bVerified = false;
                // Overwrites the HTTP status so a page that downloaded but failed to parse reads
                // as ExpectationFailed, not OK.
                hgr.status = HttpStatusCode.ExpectationFailed;
                xliItem.Exception = ex;
                if (this.PreserveText)
                {
                    // Keeps the raw response so the failing markup can be inspected later.
                    xliItem.Text = hgr.sResult;
                }
            }
            catch (Exception ex)
            {
                bVerified = false;
                xliItem.Exception = ex;
            }
            xliItem.ContentLength = hgr.cbContentLength;
            xliItem.StatusCode = hgr.status;
            // Assigning Verified also sets AccessFailure to the opposite value.
            xliItem.Verified = bVerified;
        }

        /// <summary>
        /// Non-http targets are dropped before any pair is recorded. For http targets the pair is
        /// always recorded, so linkage lists show every referrer, but only the first caller to mark
        /// the target processed checks exclusion and queues it. An excluded target stays processed
        /// and is never requested.
        /// </summary>
        protected virtual void SetItemPending(XLinkItem xliFrom, XLinkItem xliTo)
        {
            if (!xliTo.IsHttp())
            {
                return;
            }
            XLinkPair xlp = results.Add(xliFrom, xliTo);
            if (xlp.LinkTo.SetProcessedIf())
            {
                int iEntryExc = -1;
                if (IsExcluded(xlp.LinkTo.Address, out iEntryExc))
                {
                    // Stores which exclusion entry matched, for ExcludedByEntry.
                    xlp.LinkTo.SetExcludedByEntry(iEntryExc);
                    TraceLine(string.Format("XLinkChecker: excluded '{0}'", xlp.LinkTo));
                }
                else
                {
                    Worker.PutPending(new XLinkPendingItem(xlp));
                }
            }
            else
            {
                TraceLine(string.Format("XLinkChecker: already processed/processing '{0}'", xliTo));
            }
        }

        // the parse method parses the link looking for more links, via standard tags...
        protected virtual void ItemParse(XLinkItem xliItem, string sHtml)
        {
            // Parses a fetched page and queues every link found. The page counter rises before
            // parsing, so pages whose parse throws are counted too. Parser exceptions propagate to
            // ItemGetRequest's catch.
            TraceLine(string.Format("XLinkChecker: PARSE '{0}'", xliItem.Address));
            // create a reader and choose based on an html dtd
            XLinkItemList xlilstOut = new XLinkItemList();
            using (TextReader tr = new StringReader(sHtml))
            {
                BumpPagesParsed();
                XParseStream xps = new XParseStream(tr);
                xps.SetHTMLDoctype();
                // Relaxed parsing is taken from the checker's setting at the moment each page is
                // parsed.
                xps.Relaxed = RelaxedParsing;
                // less interested in error checking, more
                // in finding links...
                xps.Parse();
                // Set only after Parse returns, so a page whose parse threw never reads as Parsed.
                xliItem.Parsed = true;
                if (PreserveText)
                {
                    xliItem.Text = xps.InnerText();
                }
                // A fresh ChooserInfo per page builds its own tag map and item list, so worker
                // threads share nothing here except the results index.
                ChooserInfo chinf = new ChooserInfo(results, xps, xliItem.Address);
                CollectChoices(chinf);
                xlilstOut = chinf.ItemList;
            }
            // Duplicate links on one page are harmless: Add returns the existing pair and
            // SetProcessedIf refuses a second queueing.
            foreach (XLinkItem xlisub in xlilstOut)
            {
                SetItemPending(xliItem, xlisub);
            }
        }

        /// <summary>
        /// True if URL String containts Uri that is useful
        /// </summary>
        protected static bool UsefulUrl(Uri uriBase, string sUri, out Uri uriUseful)
        {
            // Resolves the string the same way items do, then keeps only http results.
            uriUseful = XLinkItem.GetUri(uriBase, sUri);
            return XLinkItem.IsHttp(uriUseful);
        }
        
        /// <summary>
        /// Delegate for choosers; a delegate collects the items by using references into XLinkResults
        /// </summary>
        public delegate void Chooser(XLinkResults results, XHTMLParser xps, Uri uriItem, XLinkItemList xlilst);

        /// <summary>
        /// Delegated done processor
        /// </summary>
        protected virtual void ItemDone(XLinkDoneItem xitemDone)
        {
            // nothing to do once this session has ended
            if (!this.Running)
            {
                // Done items from a stopped session are ignored.
                return;
            }
            // The default done handler only traces; the checking itself happens in ItemProcess.
            TraceLine(string.Format("XLinkChecker:ItemDone: link from '{0}' to '{1}'",
                xitemDone.xlPair.LinkFrom, xitemDone.xlPair.LinkTo));
        }

        /// <summary>
        /// Dictionary tag-to-choicer map
        /// </summary>
        protected class TagChoiceInfo
        {
            /// <summary>
            /// Carries the tag name alongside the processor that collects links from nodes with
            /// that tag.
            /// </summary>
            public string Tag
            {
                get;
                private set;
            }
            public ChoiceProcessor Processor
            {
                get;
                private set;
            }
            public TagChoiceInfo(string sTag, ChoiceProcessor chp)
            {
                Tag = sTag;
                Processor = chp;
            }
        } // end of class TagChoiceInfo

        protected class TagChoiceDictionary : Dictionary<string, TagChoiceInfo>
        {
            /// <summary>
            /// Tag lookups go through StringInsensitiveComparer.
            /// </summary>
            public TagChoiceDictionary()
                :  base(new StringInsensitiveComparer())
            {

            }

            /// <summary>
            /// Wraps the processor in a TagChoiceInfo; a second Add for an existing tag throws, as
            /// Dictionary.Add does.
            /// </summary>
            public void Add(string sTag, ChoiceProcessor chp)
            {
                TagChoiceInfo tci = new TagChoiceInfo(sTag, chp);
                base.Add(sTag, tci);
            }
            
        } // end of class TagChoiceDictionary

        /// <summary>
        /// Information supplied to chooser
        /// </summary>
        protected class ChooserInfo
        {
            /// <summary>
            /// Per-page state for the tag processors: the shared results, the parser, the page
            /// address used to resolve relative links, and the list that collects found items.
            /// </summary>
            public XLinkResults Results
            {
                get;
                private set;
            }

            public XHTMLParser Parser
            {
                get;
                private set;
            }

            public Uri Item
            {
                get;
                private set;
            }

            public XLinkItemList ItemList
            {
                get;
                private set;
            }

            public TagChoiceDictionary TagDictionary
            {
                get;
                private set;
            }

            public ChooserInfo(XLinkResults rslts, XHTMLParser prsr, Uri uriItem)
            {
                Results = rslts;
                Parser = prsr;
                Item = uriItem;
                ItemList = new XLinkItemList();
                // Every ChooserInfo gets its own newly built tag-to-processor map.
                TagDictionary = MakeTagProcessors();
            }
        } // end of class ChooserInfo

        /// <summary>
        /// Delegate for choosers; a delegate collects the items by using references into XLinkResults
        /// </summary>
        protected delegate void ChoiceProcessor(ChooserInfo chinfo, XHTMLParser.XNode xnd);

        /// <summary>
        /// Recursive collection of each interesting node and associated address
        /// </summary>
        private static void CollectChoicesWorker(ChooserInfo chinfo, XHTMLParser.XNode xnd)
        {
            // Pre-order depth-first walk: a node's processor runs before its children are visited,
            // so ItemList ends up in document order. Nodes with no tag are not looked up but their
            // children are still walked; recursion depth equals tree depth.
            TagChoiceInfo tci;
            if (! String.IsNullOrEmpty(xnd.Tag) && chinfo.TagDictionary.TryGetValue(xnd.Tag, out tci))
            {
                tci.Processor(chinfo, xnd);
            }
            foreach (XHTMLParser.XNode xndChild in xnd.Children)
            {
                CollectChoicesWorker(chinfo, xndChild);
            }
        }

        /// <summary>
        /// Collect all the possible links in a page
        /// Anchor --> href
        /// Meta --> http-equiv=refresh --> content=url=edef; url
        /// </summary>
        private static void CollectChoices(ChooserInfo chinfo)
        {
            // The walk starts at the parser's Anchor node.
            CollectChoicesWorker(chinfo, chinfo.Parser.Anchor);
        }

        /// <summary>
        /// Anchor link collector
        /// </summary>
        private static void ChoiceProcessorAnchors(ChooserInfo chinfo, XHTMLParser.XNode xnd)
        {
            // A missing href is ignored. Hrefs resolving to a non-http scheme, such as mailto:,
            // are dropped before any item is registered.
            XHTMLParser.XPair prHref = xnd.FindAttribute("href");
            if (prHref == null)
            {
                return;
            }
            Uri uriAnchorLink;
            // Relative hrefs are resolved against the page's own address, not the crawl's base.
            if (! UsefulUrl(chinfo.Item, prHref.Value, out uriAnchorLink))
            {
                return;
            }
            XLinkItem xli = chinfo.Results.MakeItem(uriAnchorLink);
            TraceLine(string.Format("XLinkChecker: anchor link: '{0}'", xli.Address));
            chinfo.ItemList.Add(xli);
        }

        /// <summary>
        /// Meta link collector
        /// </summary>
        private static void ChoiceProcessorMeta(ChooserInfo chinfo, XHTMLParser.XNode xnd)
        {
            // Handles only http-equiv="refresh", case-insensitively. Example: content "5;
            // URL=next.html" finds "url=" ignoring case, keeps "next.html" and drops everything
            // after the next ';'.
            XHTMLParser.XPair prHttpEquiv = xnd.FindAttribute("http-equiv");
            XHTMLParser.XPair prContent = xnd.FindAttribute("content");
            bool bRedirection = prHttpEquiv != null && string.Compare(prHttpEquiv.Value, "refresh", true) == 0;
            string sContent = prContent != null ? prContent.Value : null;
            string sHref = null;
            if (bRedirection && sContent != null)
            {
                // simple parse of the refresh url; anything after ';' is dropped
                int i = sContent.IndexOf("url=", StringComparison.OrdinalIgnoreCase);
                if (i >= 0)
                {
                    string sUrl = sContent.Substring(i + "url=".Length);
                    string[] rgs = sUrl.Split(new char[] { ';' });
                    if (rgs.Length > 0)
                    {
                        sHref = rgs[0];
                    }
                }
            }
            if (sHref != null)
            {
                // Resolution goes through the Uri constructor, so an href it cannot parse throws
                // out of the whole parse and ends up as the page's exception.
                Uri uricat = new Uri(chinfo.Item, sHref);
                string sUrlRefresh = uricat.ToString();
                // The already absolute string goes back through GetUri, which keeps it unchanged,
                // including any fragment.
                XLinkItem xli = chinfo.Results.MakeItem(chinfo.Item, sUrlRefresh);
                TraceLine(string.Format("XLinkChecker: meta link: '{0}'", xli.Address));
                chinfo.ItemList.Add(xli);
            }
        }

        /// <summary>
        /// Generic link collector
        /// </summary>
        private static void ChoiceProcessorGeneric(ChooserInfo chinfo, XHTMLParser.XNode xnd, string sAttr)
        {
            // No scheme filter here: the attribute value is resolved and registered as is, and
            // SetItemPending later drops non-http targets without queueing them.
            XHTMLParser.XPair prXpr = xnd.FindAttribute(sAttr);
            if (prXpr == null)
            {
                return;
            }
            XLinkItem xli = chinfo.Results.MakeItem(chinfo.Item, prXpr.Value);
            TraceLine(string.Format("XLinkChecker: {0}/{1} link: '{2}'", xnd.Tag, sAttr, xli.Address));
            chinfo.ItemList.Add(xli);
        }

        /// <summary>
        /// Generic choice processor hides attribute name
        /// </summary>
        private static ChoiceProcessor MakeChoiceProcessor(string sAttr)
        {
            // The anonymous method captures sAttr, so one generic routine serves every tag and
            // attribute pairing below.
            return delegate(ChooserInfo chinfo, XHTMLParser.XNode xnd)
            {
                ChoiceProcessorGeneric(chinfo, xnd, sAttr);
            };
        }

        private static TagChoiceDictionary MakeTagProcessors()
        {
            // The anchor and meta tags get their own handling; every other tag reads a single
            // attribute, src or href. Adding a tag here is all that is needed for its links to be
            // collected.
            TagChoiceDictionary tcd = new TagChoiceDictionary();
            tcd.Add("a", ChoiceProcessorAnchors);
            tcd.Add("meta", ChoiceProcessorMeta);
            tcd.Add("img", MakeChoiceProcessor("src"));
            tcd.Add("link", MakeChoiceProcessor("href"));
            tcd.Add("frame", MakeChoiceProcessor("src"));
            tcd.Add("video", MakeChoiceProcessor("src"));
            tcd.Add("audio", MakeChoiceProcessor("src"));
            tcd.Add("iframe", MakeChoiceProcessor("src"));
            tcd.Add("script", MakeChoiceProcessor("src"));

            return tcd;
        }
    } //end of class XLinkChecker
}
