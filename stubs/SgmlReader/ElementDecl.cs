// Replacement for the SgmlReader library, written for this project from its callers
// (HtmlHelper.XValidatingParser); the real package is not served by a registry here.
// Only the members that the project calls are present.
using System;
using System.Collections.Generic;

namespace Sgml
{
	/// <summary>
	/// Declared content of an element.
	/// </summary>
	public enum DeclaredContent
	{
		/// <summary>a content model group</summary>
		Default,
		/// <summary>character data</summary>
		CDATA,
		/// <summary>replaceable character data</summary>
		RCDATA,
		/// <summary>no content</summary>
		EMPTY,
		/// <summary>any content</summary>
		ANY
	}

	/// <summary>
	/// Content model of an element: its declared content and the element names its groups hold.
	/// </summary>
	public class ContentModel
	{
		internal HashSet<string> setNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>declared content</summary>
		public DeclaredContent DeclaredContent { get; internal set; }
	}

	/// <summary>
	/// An attribute declared in an ATTLIST.
	/// </summary>
	public class AttDef
	{
		internal AttDef(string sName)
		{
			Name = sName;
		}

		/// <summary>attribute name</summary>
		public string Name { get; private set; }
	}

	/// <summary>
	/// An element declared in the DTD.
	/// </summary>
	public class ElementDecl
	{
		internal HashSet<string> setInclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		internal HashSet<string> setExclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		internal Dictionary<string, AttDef> dictAttributes;

		internal ElementDecl(string sName, bool bEndTagOptional, ContentModel cm, Dictionary<string, AttDef> dictAttributes)
		{
			Name = sName;
			EndTagOptional = bEndTagOptional;
			ContentModel = cm;
			this.dictAttributes = dictAttributes;
		}

		/// <summary>element name</summary>
		public string Name { get; private set; }

		/// <summary>true when declared with the end-tag omission flag O</summary>
		public bool EndTagOptional { get; private set; }

		/// <summary>content model</summary>
		public ContentModel ContentModel { get; private set; }

		/// <returns>the attribute of that name, or null</returns>
		public AttDef FindAttribute(string sName)
		{
			AttDef ad;
			dictAttributes.TryGetValue(sName, out ad);
			return ad;
		}

		/// <summary>
		/// True when the element may hold an element of the given name: the name is in its
		/// content model or its inclusions and not in its exclusions.
		/// </summary>
		public bool CanContain(string sName, SgmlDtd dtd)
		{
			if (setExclusions.Contains(sName))
			{
				return false;
			}
			switch (ContentModel.DeclaredContent)
			{
				case DeclaredContent.EMPTY:
				case DeclaredContent.CDATA:
				case DeclaredContent.RCDATA:
					return false;
				case DeclaredContent.ANY:
					return true;
			}
			return ContentModel.setNames.Contains(sName) || setInclusions.Contains(sName);
		}
	}
}
