using System;
using System.Text.RegularExpressions;

using ZenraTra.Config;
using ZenraTra.Net;
using HtmlLink = HtmlHelper.XLinkChecker.XLinkItem;

namespace HtmlHelper
{
  /// <summary>
  /// The class implements the exclude URL processing.
  /// </summary>
  public class ExclusionItem
    {
    // The value to match.
    public string Value { get; set; }

    // The type of exclusion.
    public EType    MatchType { get; set; }

    // Cached rgx.
    protected Regex rgx;
    /// <summary>
    /// Options the cached rgx was built with, so a change in case folding forces a rebuild.
    /// </summary>
    protected RegexOptions rxo;

    // Definition of exclusion types.
    public enum EType
      {
      Normal,   // Normal or string comparison.
      RegExp,   // Regular Expression.
      Max,
      }

    /// <summary>
    /// Constructor - Takes element value and match type.
    /// </summary>
    /// <param name="sValue">The value to match.</param>
    /// <param name="ET">Exclude match type.</param>
    public ExclusionItem
      (
      string  sValue,
      EType   et
      )
      {
      Value     = sValue;
      MatchType = et;
      }

    /// <summary>
    /// Constructor - Takes nothing - Base constructor.
    /// </summary>
    public ExclusionItem
      (
      )
      {
      Value     = null;
      MatchType = EType.Normal;
      }

    /// <summary>
    /// Constructor - Takes another item - Copy constructor.
    /// </summary>
    public ExclusionItem
      (
      ExclusionItem  xi
      )
      {
      // The cached regex is not copied; the copy builds its own on first use.
      Value     = xi.Value;
      MatchType = xi.MatchType;
      }

    /// <summary>
    /// Determine if the passed link is excluded.
    /// </summary>
    /// <param name="uri">Link to check.</param>
    /// <param name="bFoldCase">=true for case folding.</param>
    /// <returns>true = The link is excluded.</returns>
    public bool IsExcluded
      (
      Uri   uriBase,
      Uri   uriTest,
      bool  bFoldCase
      )
      {
      bool  bExcluded = false;
      // Any type other than RegExp, including Max, uses the prefix comparison.
      switch(MatchType)
        {
        case EType.RegExp:  bExcluded = IsExcludedRegEx  (uriBase, uriTest, bFoldCase);
                            break;
        case EType.Normal:
        default:            bExcluded = IsExcludedNormal (uriBase, uriTest, bFoldCase);
                            break;
        }
      return bExcluded;
      }


    public bool Valid
      ( 
      out   string sError
      )
      {
      sError = null;
      // Types with no case below, such as Max, are never valid.
      bool bValid = false;
      switch(MatchType)
        {
        // Compiles with case folding on, which also fills the cache for fold-case checks.
        case EType.RegExp:  bValid = CompileRegEx(true, out sError);
                            break;
        case EType.Normal:  bValid = !string.IsNullOrEmpty(Value);
                            break;
        }
      return bValid;
      }


    protected bool IsExcludedNormal
      (
      Uri   uriBase,
      Uri   uriTest,
      bool  bFoldCase
      )
      {
      StringComparison  sco = bFoldCase  ?  StringComparison.InvariantCultureIgnoreCase
                                         :  StringComparison.InvariantCulture;

      // Make an absolute string.
      Uri uriX;
      // A relative Value is passed with uriBase to HtmlLink.GetUri so both strings are compared in
      // absolute form.
      if (Uri.TryCreate(Value, UriKind.RelativeOrAbsolute, out uriX))
        if (!uriX.IsAbsoluteUri)
          uriX = HtmlLink.GetUri(uriBase, Value);
      string sX    = uriX.ToString();
      string sTest = uriTest.ToString();

      // If the URL in question lexically starts with the exclude string.
      if (sTest.StartsWith(sX, sco))
        {
        // Equal length is an exact match; checking it first keeps the index below inside the
        // string.
        if (sTest.Length == sX.Length)
          return true;
        // If the exclude string ends at a path boundary.
        char ch = sTest[sX.Length];
        if (ch == '/')
          return true;
        }
      return false;
      }

    protected bool IsExcludedRegEx
      (
      Uri   uriBase,
      Uri   uriTest,
      bool  bFoldCase
      )
      {
      RegexOptions  rxo = RegexOptions.None;
      if (bFoldCase)
        rxo = RegexOptions.IgnoreCase;

      string  sError;

      // Rebuild when nothing is cached or the options differ from those last used.
      if (rgx == null || this.rxo != rxo)
        {
        sError = null;
        // A pattern that fails to compile excludes nothing, and its error is dropped.
        if (!CompileRegEx(bFoldCase, out sError))
          return false;
        }

      string sTest = uriTest.ToString();
      // Unanchored, so a match anywhere in the absolute URI string counts.
      Match m = rgx.Match(sTest);
      return m.Success;
      }


    protected bool CompileRegEx
      (
      bool    bFoldCase,
      out     string sError
      )
      {
      sError = null;
      // Non-regex items leave the cached regex untouched.
      if (MatchType != EType.RegExp)
        return false;
      rgx = null;
      try
        {
        // The options are recorded before building, so a failed build is retried on the next
        // check.
        this.rxo = RegexOptions.None;
        if (bFoldCase)
          rxo = RegexOptions.IgnoreCase;
        rgx = new Regex(Value, rxo);
        }
      catch (Exception ex)
        {
        sError = ex.Message;
        rgx    = null;
        }
      return (rgx != null);
      }


    /// <summary>
    /// Conversion of class instance to string.
    /// </summary>
    /// <returns>Match type and value.</returns>
    public override string ToString
      (
      )
      {
      return string.Format("{0} '{1}'", MatchType, Value);
      }
    
    } // End class ExclusionItem.
  
} // End namespace HtmlHelper.
