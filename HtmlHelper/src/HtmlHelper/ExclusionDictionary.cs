using ZenraTra.Config;
using ZenraTra.Net;

using HtmlLink = HtmlHelper.XLinkChecker.XLinkItem;

namespace HtmlHelper
{
  /// <summary>
  /// Serializable map from a string key to its list of exclusion items.
  /// </summary>
  public class ExclusionDictionary : SerializableDictionary<string, ExclusionItemList>
    {

    } // End class ExclusionDictionary.
} // End namespace HtmlHelper.
