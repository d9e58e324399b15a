using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;


namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// Copy and Clone build a new list that holds the same node references, so changes to a node
	/// show through both lists.
	/// </summary>
	public class XNodeList : List<XNode>, ICloneable
		{
		/// <summary>
		/// Creates an empty list
		/// </summary>
		public XNodeList()
			{
			}

		/// <summary>
		/// Creates a list of nodes which match some criterion
		/// </summary>
		public XNodeList(XNode xnd, MapTest mpt)
			{
			Collect(xnd, mpt);
			}

		/// <summary>
		/// Add nodes satisfying a criterion
		/// </summary>
		public void Collect(XNode xnd, MapTest mpt)
			{
			// Parents are tested before their children, so matches come out in document order. The
			// list is appended to, not cleared, so collecting the same subtree twice adds
			// duplicates.
			if (mpt(xnd))
				Add(xnd);
			foreach (XNode xndChild in xnd.Children)
				Collect(xndChild, mpt);
			}

		/// <returns>a new list including all the nodes of this source</returns>
		public XNodeList Copy()
			{
			var xndlst = new XNodeList();
			foreach (var xnd in this)
				xndlst.Add(xnd);
			return xndlst;
			}

		/// <param name="mpt">matcher function</param>
		/// <returns>a new list including all nodes from the original satisfying the predicate</returns>
		public XNodeList Map(MapTest mpt)
			{
			// Keeps the source order.
			var xndlst = new XNodeList();
			foreach (var xnd in this)
				if (mpt(xnd))
					xndlst.Add(xnd);
			return xndlst;
			}

		/// <summary>
		/// Necessary for the ICloneable interface
		/// </summary>
		object ICloneable.Clone()
			{
			return Copy();
			}

		/// <summary>
		/// Predicate function to test a node for a given condition
		/// </summary>
		/// <param name="xnd">a node</param>
		/// <returns>true iff the predicate is satisfied</returns>
		public delegate bool MapTest(XNode xnd);
		}
   }
}
