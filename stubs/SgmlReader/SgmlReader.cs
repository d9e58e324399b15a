// Replacement for the SgmlReader library, written for this project from its callers
// (HtmlHelper.XValidatingParser); the real package is not served by a registry here.
// Only the members that the project calls are present.
namespace Sgml
{
	/// <summary>
	/// Stands for the SgmlReader library's reader; the project uses it only to find
	/// this assembly, which embeds Html.dtd.
	/// </summary>
	public class SgmlReader
	{
	}
}
