/*
 * Walks the parsed node tree depth-first in document order, yielding each node before its children
 * and never the anchor itself. A stack of node/child-index pairs holds the current path from the
 * anchor; MoveNext advances the top pair's index, pushing that child or popping the exhausted
 * parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra.Parsers
{
   public partial class XHTMLParser
      {
		/// <summary>
		/// Tracks a node together with the index of its child currently under enumeration
		/// </summary>
		protected class NodeTally
			{
			public XNode xnd;
			/// <summary>
			/// -1 means no child visited yet, so the first increment selects child 0.
			/// </summary>
			public int iChild = -1;

			public NodeTally(XNode xnd)
				{
				this.xnd = xnd;
				}

			public NodeTally(XNode xnd, int iChild)
				{
				this.xnd = xnd;
				this.iChild = iChild;
				}
			}

		/// <summary>
		/// This class enumerates an XHTML/XML/ASP document in the form of a linear list
		/// </summary>
		protected class FlatEnumerator : IEnumerator<XNode>
			{
			protected XHTMLParser parser;
			protected Stack<NodeTally> stkxnd = new Stack<NodeTally>();

			public FlatEnumerator(XHTMLParser parser)
				{
				this.parser = parser;
				Reset();
				}

			XNode IEnumerator<XNode>.Current
				{
				get
					{
					NodeTally ntly = stkxnd.Peek();
					return ntly.xnd;
					}
				}

			void IDisposable.Dispose()
				{
				stkxnd.Clear();
				}

			object IEnumerator.Current
				{
				get
					{
					return ((IEnumerator<XNode>) this).Current;
					}
				}

			bool IEnumerator.MoveNext()
				{
				while (stkxnd.Count > 0)
					{
					NodeTally ntly = stkxnd.Peek();
					// For an anchor with children A and B, where A is a leaf: calls yield A, then
					// B (popping A), then false.
					if (++ntly.iChild >= ntly.xnd.Children.Count)
						stkxnd.Pop();
					else if (ntly.iChild < 0)
						break;
					else
						{
						stkxnd.Push(new NodeTally(ntly.xnd.Children[ntly.iChild]));
						break;
						}
					}
				return stkxnd.Count > 0;
				}

			public void Reset()
				{
				stkxnd.Clear();
				// Reset leaves Current on the anchor only until the first MoveNext moves to its
				// first child.
				stkxnd.Push(new NodeTally(parser.Anchor));
				}
			}
		}
	}
