using System;
using System.Collections.Generic;

using ZenraTra.Config;
using ZenraTra.Net;
using HtmlLink = HtmlHelper.XLinkChecker.XLinkItem;

namespace HtmlHelper
{
  /// <summary>
  /// The class implements a list of ExclusionItems.
  /// </summary>
  public class ExclusionItemList : List<ExclusionItem>
    {
    /// <summary>
    /// Determine if the passed link is excluded.
    /// </summary>
    /// <param name="uri">Link to check.</param>
    /// <param name="bFoldCase">=true for case folding.</param>
    /// <param name="iEntry">The entry that excluded the link.</param>
    /// <returns>true = The link is excluded.</returns>
    public bool IsExcluded
      (
      Uri   uriBase,
      Uri   uriTest,
      bool  bFoldCase,
      out   int iEntry
      )
      {
      // Zero-based index of the entry that matched; stays -1 when no entry matches, including on
      // an empty list.
      iEntry = -1;
      int iT = 0;
      // Entries are tried in list order, and the first match wins.
      foreach(ExclusionItem xi in this)
        {
        if (xi.IsExcluded(uriBase, uriTest, bFoldCase))
          {
          iEntry = iT;
          return true;
          }
        iT++;
        }
      return false;
      }
    }
}
