/*
 * Builds URL-encoded form submission data from the first form in a parsed document. The
 * constructor collects that form's input elements into FieldControl entries. Response then reads
 * the form's method, action and enctype, and joins the successful fields into name=value pairs.
 * Attribute lookups go through XNodeChooser dictionaries, which map each requested attribute name
 * to a slot in the returned array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using ZenraTra.General;

namespace ZenraTra.Parsers
{
	/// <summary>
	/// Build form submission data from a parsed HTML form
	/// </summary>
	public class HTTPResponder
	{
		private XHTMLParser parser;
		/// <summary>
		/// Holds the form nodes found under the parser anchor; only index 0 is used, and an empty
		/// list makes Response return false.
		/// </summary>
		private XHTMLParser.XNodeList xndlForm;

		public HTTPResponder(XHTMLParser parser)
		{
			this.parser = parser;
			Initialize();
		}

		public enum EInputType
		{
			button, checkbox, file, hidden, image, password, radio, reset, submit, text
		}

		public class FieldControl
		{
			public string sName;
			public string sType;
			public string sValue;
			public bool bSuccessful; // a successful field, not disabled
			public bool bText;
			public string sValueFinal; // default is sValue, but may change

			public static int AttrIndex(EAttr ea)
			{
				return (int)ea;
			}


			static XNodeChooser.DictAttr dictAttr = null;
			/// <summary>
			/// The order here must match EAttr, because AttrIndex casts the enum to the array slot:
			/// name=0, type=1, value=2.
			/// </summary>
			static string [] asAttr = {"name", "type", "value"};
			static FieldControl()
			{
				dictAttr = XNodeChooser.MakeDictionary(asAttr);
			}

			public enum EAttr
			{
				name, type, value
			}

			public EInputType eiType = EInputType.hidden;

			public bool Initialize(XHTMLParser.XNode xndInput)
			{
				// Tags are compared case-insensitively. A false result here, or for an input
				// without a name, keeps the node out of Fields.
				if (0 != string.Compare("input", xndInput.Tag, true))
					return false;

				XHTMLParser.XPair[] axp = HTTPResponder.MapAttributes(xndInput, dictAttr);
				if (null == axp[AttrIndex(EAttr.name)])
					return false;
				this.sName = axp[AttrIndex(EAttr.name)].Value;
				// A missing type defaults to "text" and a missing value to an empty string.
				this.sType = axp[AttrIndex(EAttr.type)] != null ? axp[AttrIndex(EAttr.type)].Value : "text";
				this.sValue = axp[AttrIndex(EAttr.value)] != null ? axp[AttrIndex(EAttr.value)].Value : "";
				this.sValueFinal = this.sValue;
				this.eiType = HTTPResponder.GetInputType(sType);

				// Only hidden, password and text inputs are marked successful; every other type
				// stays unsuccessful and is skipped by Response.
				switch (this.eiType)
				{
					case EInputType.hidden:
					case EInputType.password:
					case EInputType.text:
						bText = true;
						bSuccessful = true;
						break;
				}
				return true;
			} // Initialize
		} // FieldControl

		public class FieldControlList : List<FieldControl>
		{}

		private FieldControlList lstFld = new FieldControlList();

		public FieldControlList Fields
		{
			get{return lstFld;}
		}

		private void Initialize()
		{
			xndlForm = parser.Anchor.CollectByTag("form");
			if(0 == xndlForm.Count )
			{
				return;
			}

			XHTMLParser.XNodeList xndl = xndlForm[0].CollectByTag("input");

			foreach (XHTMLParser.XNode xnd in xndl)
			{
				FieldControl fc = new FieldControl();
				if(fc.Initialize(xnd))
					this.Fields.Add(fc);
			}
		}


		public static EInputType GetInputType(string sType)
		{
			return GenericHelpers.EnumFromString<EInputType>(sType);
		}

		/// <summary>
		/// generate a GET or POST response to the input, attempting embedded sValue override
		/// </summary>
		public bool Response(Encoding enc, out bool bPost, out string sAction, out string sFormData, out string sFormEncoding, out byte[] abFormData)
		{
			bPost = false;
			sAction = null;
			sFormData = null;
			sFormEncoding = null;
			abFormData = null;

			if (null == xndlForm || 0 == xndlForm.Count)
				return false;

			string[] asAttr = {"method", "action", "enctype"};
			XHTMLParser.XPair[] axp = MapAttributes(this.xndlForm[0], asAttr);
			XHTMLParser.XPair xpMethod = axp[0], xpAction = axp[1], xpEnctype = axp[2];
			// Method matching ignores case, so "POST" also sets bPost; a missing method attribute
			// leaves it false, meaning GET.
			bPost = xpMethod != null && (0 == string.Compare(xpMethod.Value, "post", true));
			sAction = xpAction != null ? xpAction.Value : null;
			if(xpEnctype != null)
				sFormEncoding = xpEnctype.Value;
			// Only URL-style encoding is produced, so a multipart enctype throws instead of
			// returning data.
			if (sFormEncoding != null && sFormEncoding.Contains("multipart/form-data"))
				throw new NotImplementedException("non-URI form encoding");

			StringBuilder sbFormData = new StringBuilder();
			for (int i = 0; i < this.Fields.Count; i++)
			{
				HTTPResponder.FieldControl fc = Fields[i];
				if (fc.bSuccessful)
				{
					// The separator goes only between pairs, so fields a=1 and b=2 give "a=1&b=2".
					if (sbFormData.Length > 0)
						sbFormData.Append('&');
					sbFormData.Append(HttpUtility.UrlEncode(fc.sName));
					sbFormData.Append('=');
					string sValue = fc.sValueFinal;
					EInputType iType = fc.eiType;
					switch(iType)
					{
						case EInputType.checkbox:
						case EInputType.radio:
							// Checkbox and radio fields send "on" rather than their value
							// attribute.
							sValue = "on";
							break;
					}
					sbFormData.Append(HttpUtility.UrlEncode(sValue));
				}
			}

			sFormData = sbFormData.ToString();
			// The byte form uses the caller's encoding, while sFormData keeps the same text as a
			// string.
			abFormData = enc.GetBytes(sFormData);
			return true;
		}

		/// <summary>
		/// Given a search of list of attributes on an XHTML parsed node,
		/// map the search targets to present attributes and return the attribute
		/// </summary>
		/// <param name="xnd">Match target for search</param>
		/// <param name="asAttr">Array of attributes to search for; match state is stored by this array index</param>
		internal static XHTMLParser.XPair[] MapAttributes(XHTMLParser.XNode xnd, string[] asAttr)
		{
			// MakeDictionary throws on duplicate names. Result slots follow asAttr order and are
			// null for attributes the node lacks.
			XNodeChooser.DictAttr da = XNodeChooser.MakeDictionary(asAttr);
			return MapAttributes(xnd, da);
		}

		internal static XHTMLParser.XPair[] MapAttributes(XHTMLParser.XNode xnd, XNodeChooser.DictAttr da)
		{
			XHTMLParser.XPair[] axp = XNodeChooser.FindAttr(xnd, da);
			return axp;
		}
	} // HTTPResponder
} // ZenraTra.Parsers
