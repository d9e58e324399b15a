using System;
using System.Collections.Generic;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// For a single parse tree, get a list of nodes that meets query conditions.
	/// See utility XNodeChooser for a specialized HTML version of node selection by ASP matching.
	/// </summary>
	public static class XNodeChooser
	{
		public class ChoiceList : List<Choice> {}

		public struct Choice
		{
			public XHTMLParser.XNode xnd;
			public XHTMLParser.XPair[] axp;
			public Choice(XHTMLParser.XNode xnd)
			{
				this.xnd = xnd;
				this.axp = null;
			}
		}

		[Flags()]
		public enum EChooser
		{
			None = 0, Accept = 1, Descend = 2
		}

		public delegate EChooser NodeEval(XHTMLParser.XNode xnd);

		public class DictAttr: Dictionary<string, int>
		{

		}

		/// <summary>
		/// Given a subtree, a node match evaluator, and attribute names to collect,
		/// Select the nodes that meet the condition and get the specified attributes for each
		/// </summary>
		public static ChoiceList Choose(
			XHTMLParser.XNode xnd, NodeEval neval, string[] asAttr
			)
		{
			ChoiceList ndcl = new ChoiceList();
			DictAttr da = XNodeChooser.MakeDictionary(asAttr);
			ChooseWorker(xnd, ndcl, neval, da);

			return ndcl;
		}

		public static ChoiceList Choose(
			XHTMLParser.XNode xnd, NodeEval neval
			)
		{
			// A null name list gives an empty dictionary, so each Choice gets a zero-length axp.
			return Choose(xnd, neval, null);
		}

		public static ChoiceList Choose(
			XHTMLParser parser, NodeEval neval
			)
		{
			XHTMLParser.XNode a = parser.Anchor;
			return Choose(a, neval, null);
		}

		public static ChoiceList ChooseByTag(
			XHTMLParser.XNode xnd, string sTag, string[] asAttr
			)
		{
			NodeEval neval = (xnda => // anonymous delegate
				{
					// Descend is always set, so matches nested inside other matches are also
					// returned.
					EChooser eChoose = EChooser.Descend;
					if (xnda.CompareTags(sTag))
						eChoose |= EChooser.Accept;
					return eChoose;
				});
			return Choose(xnd, neval, asAttr);
		}

		public static ChoiceList ChooseByTag(
			XHTMLParser parser, string sTag, string[] asAttr
			)
		{
			XHTMLParser.XNode a = parser.Anchor;
			return ChooseByTag(a, sTag, asAttr);
		}

		public static ChoiceList ChooseByTag(
			XHTMLParser parser, string sTag
			)
		{
			return XNodeChooser.ChooseByTag(parser, sTag, null);
		}

		public static ChoiceList ChooseByTag(
			XHTMLParser.XNode xnd, string sTag
			)
		{
			return XNodeChooser.ChooseByTag(xnd, sTag, null);
		}

		/// <summary>
		/// Recursively evaluate xnd and its descendents using the evaluator neval.
		/// Add each match to ndcl
		/// </summary>
		internal static void ChooseWorker(
			XHTMLParser.XNode xnd, ChoiceList ndcl, NodeEval neval, DictAttr da
			)
		{
			// With no evaluator, every node in the subtree is accepted, including xnd itself.
			EChooser eChoose = neval != null
			                   	? neval(xnd)
			                   	: EChooser.Accept | EChooser.Descend;

			// Accept without Descend takes the node and skips its subtree. Descend alone searches
			// the children without taking the node.
			if((eChoose & EChooser.Accept) > 0)
			{ // matches criteria; accept
				XNodeChooser.Choice c = new Choice(xnd);
				FindAttr(ref c, da);
				ndcl.Add(c);
			}

			if((eChoose & EChooser.Descend) > 0)
			{ // descend into child list
				// This is a pre-order walk: a parent is added before its descendants, which follow
				// in child order.
				foreach (XHTMLParser.XNode xndChild in xnd.Children)
				{
					ChooseWorker(xndChild, ndcl, neval, da);
				}
			}
		} // ChooseWorker

		/// <summary>
		/// Given a node and attribute list, find attributes.  Accepts only TAG types directly
		/// in the text; rejects all text content or ASP contents.
		/// attribute string must be lower case even if target attribute is mixed case.
		/// </summary>
		public static XHTMLParser.XPair[] FindAttr(XHTMLParser.XNode xnd, string[] asAttr)
		{
			return FindAttr(xnd, MakeDictionary(asAttr));
		}

		/// <summary>
		/// Given a node and attribute list, find attributes.  Accepts only TAG types directly
		/// in the text; rejects all text content or ASP contents.
		/// attribute string must be lower case even if target attribute is mixed case.
		/// </summary>
		public static XHTMLParser.XPair[] FindAttr(XHTMLParser.XNode xnd, DictAttr da)
		{
			XNodeChooser.Choice cAttr = new Choice(xnd);
			FindAttr(ref cAttr, da);
			return cAttr.axp;
		}

		/// <summary>
		/// Given a node and attribute list, find attributes.  Accepts only TAG types directly
		/// in the text; rejects all text content or ASP contents.
		/// </summary>
		public static void FindAttr(ref Choice choice, DictAttr da)
		{
			// Slot i holds the attribute named asAttr[i], and absent ones stay null. If a node
			// carries the same name twice in differing case, the later one wins.
			choice.axp = new XHTMLParser.XPair[da.Keys.Count];
			foreach (XHTMLParser.XPair xp in choice.xnd.Attributes)
			{
				int idx;
				// Both sides are lowered with the current culture, so names match
				// case-insensitively.
				if(da.TryGetValue(xp.Attribute.ToLower(), out idx))
				{
					choice.axp[idx] = xp;
				}
			}
		}

		public static DictAttr MakeDictionary(string[] asAttr)
		{
			DictAttr da = new DictAttr();
			if (asAttr != null)
			{
				for (int i = 0; i < asAttr.Length; i++)
				{
					string sLower = asAttr[i].ToLower(); // dictionary requires lower case attribute string
					// Names differing only in case, such as "href" and "HREF", count as duplicates
					// and throw.
					if (da.ContainsKey(sLower))
						throw new XHTMLParserException(null, "XNodeChooser: duplicate attribute in selection list"); // == duplicate attribute matching
					da[sLower] = i;
				}
			}
			return da;
		} // MakeDictionary
	} // XNodeChooser
} // ZenraTra.Parsers
