using System;

namespace ZenraTra.Parsers
{
public partial class XHTMLParser
   {
	/// <summary>
	/// This class defines an attribute of a given HTML tag.
	/// There may be many of these for each tag.
	/// </summary>
	public class XPair
		{
		/// <summary>
		/// Default ctor
		/// </summary>
		/// <param name="sAttr">Attribute name</param>
		/// <param name="sValue">Attribute value, or null, for a floater</param>
		/// <param name="eq">Used during rebuilds to reference original quote sytnax of the attribute</param>
		public XPair(string sAttr, string sValue, EQuote eq)
			{
			this.sAttr = sAttr;
			this.sValue = sValue;
			this.eq = eq;
			}

		/// <summary>
		/// Default ctor
		/// </summary>
		/// <param name="sAttr">Attribute name</param>
		/// <param name="sValue">Attribute value, or null, for a floater</param>
		public XPair(string sAttr, string sValue)
			{
			// eq is left at its default, EQuote.Default, so the pair renders with double quotes.
			this.sAttr = sAttr;
			this.sValue = sValue;
			}

		/// <summary>
		/// copy ctor
		/// </summary>
		public XPair(XPair xp)
			{
			this.sAttr = xp.sAttr;
			this.sValue = xp.sValue;
			this.eq = xp.eq;
			}

		/// <returns>attribute name</returns>
		public string Attribute
			{
			get { return sAttr; }
			}

		/// <returns>attribute value or null if there is none</returns>
		public string Value
			{
			set { sValue = value; }
			get { return sValue; }
			}
		/// <summary>
		/// describes the quote type of this attribute
		/// </summary>
		public EQuote QuoteType
			{
			set { eq = value; }
			get { return eq; }
			}

		/// <summary>
		/// Gets the quote character corresponding to the QuoteType
		/// </summary>
		public char QuoteChar
			{
			get { return GetQuote(eq); }
			}

		/// <param name="eq">quote syntax</param>
		/// <returns>helper gets quotation character for a given quote syntax</returns>
		public static char GetQuote(EQuote eq)
			{
			switch (eq)
				{
				case EQuote.Unquoted:
					// Unquoted gives '\0'. ToString never writes QuoteChar for Unquoted pairs.
					return '\0';
				case EQuote.SingleQuoted:
					return '\'';
				case EQuote.Default:
				// Any value outside the enum falls back to a double quote.
				default:
					return '"';
				}
			}

		/// <param name="chQuote">quote syntax</param>
		/// <returns>inverse quote helper</returns>
		public static EQuote ConvertQuote(char chQuote)
			{
			// Any character other than '"' or '\'' gives Unquoted, including '\0'. GetQuote and
			// ConvertQuote therefore round-trip all three styles.
			EQuote eq = EQuote.Unquoted;
			switch (chQuote)
				{
				case '"':
					eq = EQuote.Default;
					break;
				case '\'':
					eq = EQuote.SingleQuoted;
					break;
				}
			return eq;
			}

		/// <returns>true iff the value is not specified; when returns false, Attr[0] = value</returns>
		public bool			ValueVoid
			{
			// Null marks a floater such as "checked". An empty string is not void and renders as
			// a="" or a=.
			get { return sValue == null; }
			}

		/// <returns>text representation, for debugging</returns>
		public override string ToString()
			{
			if (ValueVoid)
				return Attribute;
			else
				{
				string s = null;
				switch (eq)
					{
					// Examples: Unquoted gives width=100, Default gives width="100", and
					// SingleQuoted gives width='100'.
					default:
					case EQuote.Unquoted:
						s = string.Format("{0}={1}", Attribute, Value);
						break;
					case EQuote.Default:
					case EQuote.SingleQuoted:
						s = string.Format("{0}={1}{2}{1}", Attribute, QuoteChar, Value);
						break;
					}
				return s;
				}
			}

		/// <param name="bForceQuote">true iff quotes are desired, forces syntax</param>
		/// <returns>rendered form of the attribute which may have its syntax overridden to forced quotes</returns>
		public string			ToString(bool bForceQuote)
			{
			// Forcing always uses double quotes, so a='x' renders as a="x". Floaters stay bare
			// either way.
			if (ValueVoid || !bForceQuote)
				return ToString();
			else
				return string.Format("{0}={1}{2}{1}", Attribute, GetQuote(EQuote.Default), Value);
			}

		/// <summary>
		/// Quotation styles
		/// </summary>
		public enum EQuote
			{
			/// <summary>
			/// Zero, so a pair built without a quote style uses double quotes.
			/// </summary>
			Default = 0,
			Unquoted,
			SingleQuoted,
			}

		private string sAttr;
		private string sValue;
		private EQuote eq;
		}
   }
}
