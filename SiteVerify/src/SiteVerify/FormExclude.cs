/*
 * Dialog for editing URL exclusions that are relative to a base URI. The caller passes the base
 * URI to the constructor and may set ExclusionList; on Load that list is copied into ListView
 * rows, and from then on the rows hold the working state. The editor fields follow the selected
 * row, with tbxValue.Tag holding that row's index or -1. Every add, update and delete re-runs
 * Verify, which rebuilds items from the rows, reports each entry and enables OK only when all are
 * valid; OK then stores the rebuilt list.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using ZenraTra.Config;
using ZenraTra.General;

using HtmlHelper;
using XLinkItem = HtmlHelper.XLinkChecker.XLinkItem;
using System.Web;
using System.Drawing;

namespace SiteVerify
{
    public partial class FormExclude : Form
    {
        /// <summary>
        /// Stays as the caller's list, or as an empty list created on Load, until OK replaces it;
        /// Cancel leaves it untouched.
        /// </summary>
        private ExclusionItemList lxiList;

        // passed in
        private Uri uriBase;
        
        public FormExclude(Uri uriBase)
        {
            this.uriBase = uriBase;
            InitializeComponent();
        }

        public Uri BaseUri
        {
            get { return this.uriBase; }
        }

        public ExclusionItemList ExclusionList
        {
            get { return this.lxiList; }
            set { this.lxiList = value; }
        }

        /// <summary>
        /// True for null, empty or all-whitespace strings such as " \t".
        /// </summary>
        private static bool IsWhitespace(string s)
        {
            if ((s == null) || (s.Length == 0))
            { return true; }

            foreach (char c in s)
            {
                if (Char.IsWhiteSpace(c) == false)
                { return false; }
            }
            return true;
        }

        private void LoadExclusions()
        {
            this.lvwExclude.Items.Clear();

            foreach (ExclusionItem xi in lxiList)
            {
                string sType = xi.MatchType.ToString();
                string sValue = xi.Value;

                string[] sa = { sType, sValue };
                ListViewItem lvi = new ListViewItem(sa);
                this.lvwExclude.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Rebuilds an item from row iItem by matching the Type column against the name of each
        /// enum value below Max. Returns null for an index out of range, a row with fewer than two
        /// columns or an unknown type name.
        /// </summary>
        private ExclusionItem GetExclusionItem(int iItem)
        {
            if ((iItem < 0) || (iItem >= this.lvwExclude.Items.Count))
            { return null; }
            ListViewItem lvi = this.lvwExclude.Items[iItem];
            if (lvi.SubItems.Count < 2)
            { return null; }
            string sType = lvi.SubItems[0].Text;
            string sValue = lvi.SubItems[1].Text;

            ExclusionItem.EType eType = ExclusionItem.EType.Max;
            for (int i1 = 0; i1 < (int)ExclusionItem.EType.Max; i1++)
            {
                ExclusionItem.EType e1 = (ExclusionItem.EType)i1;
                string s1 = e1.ToString();
                if (s1 == sType)
                {
                    eType = e1;
                    break;
                }
            }
            if (eType == ExclusionItem.EType.Max)
            { return null; }

            ExclusionItem xi = new ExclusionItem(sValue, eType);
            return xi;
        }

        /// <summary>
        /// A negative index appends a new row; otherwise row iItem is replaced.
        /// </summary>
        private void PutExclusionItem(int iItem, ExclusionItem xi)
        {
            string sType = xi.MatchType.ToString();
            string sValue = xi.Value;

            string[] sa = { sType, sValue };
            ListViewItem lvi = new ListViewItem(sa);
            if (iItem < 0)
            { this.lvwExclude.Items.Add(lvi); }
            else
            { this.lvwExclude.Items[iItem] = lvi; }
        }

        /// <summary>
        /// Row order is kept, so the entry numbers in messages match row positions counted from 0.
        /// </summary>
        private ExclusionItemList GetExclusions()
        {
            ExclusionItemList xil = new ExclusionItemList();

            int n = 0;
            foreach (object o in this.lvwExclude.Items)
            {
                ExclusionItem xi = GetExclusionItem(n++);
                xil.Add(xi);
            }

            return xil;
        }

        private void ClearExclusionItem()
        {
            this.cbxType.SelectedIndex = 0;
            this.tbxValue.Text = null;
            // -1 marks that no row is being edited, which disables Delete and Update.
            this.tbxValue.Tag = -1;
        }

        private void LoadExclusionItem()
        {
            if (this.lvwExclude.SelectedIndices.Count < 1)
            {
                ClearExclusionItem();
                return;
            }

            int iSel = this.lvwExclude.SelectedIndices[0];
            ExclusionItem xi = GetExclusionItem(iSel);

            // Relies on the combo box item positions matching the enum's numeric values.
            this.cbxType.SelectedIndex = (int)xi.MatchType;
            this.tbxValue.Text = xi.Value;
            this.tbxValue.Tag = iSel;
        }

        private ExclusionItem SaveExclusionItem()
        {
            ExclusionItem.EType eType = (ExclusionItem.EType)cbxType.SelectedIndex;
            // Leading and trailing whitespace is trimmed before the item is built.
            string sValue = this.tbxValue.Text.Trim();
            return new ExclusionItem(sValue, eType);
        }

        private void FormExclude_Load(object sender, EventArgs e)
        {
            if (this.lxiList == null)
            { this.lxiList = new ExclusionItemList(); }

            this.tbxUrl.Text = this.uriBase.ToString();
            LoadExclusions();
            ClearExclusionItem();

            // Verify runs before HandleActivation so the initial list is reported, and OK is
            // enabled or disabled, as soon as the dialog loads.
            Verify();
            HandleActivation();
        }

        private bool IsUrlEncoded(string s)
        {
            return Uri.IsWellFormedUriString(s, UriKind.RelativeOrAbsolute);
        }

        private bool GetRelativeUri(string sUri, out Uri uriTest)
        {
            uriTest = null;

            if (IsWhitespace(sUri))
            { return false; }

            string sEncoded = HttpUtility.UrlPathEncode(sUri);

            return (Uri.TryCreate(sEncoded, UriKind.Relative, out uriTest));
        }

        /// <summary>
        /// Checks each row in order, appending one line per entry to sMsg, and returns true only
        /// when every entry counted as valid. An empty list gives "&lt;no entries&gt;" and returns
        /// true, since both counts are 0.
        /// </summary>
        private bool VerifyExclusions(out string sMsg)
        {
            sMsg = null;
            StringBuilder sb = new StringBuilder();

            ExclusionItemList el = GetExclusions();
            int nValid = 0;
            int nChecked = 0;

            foreach (ExclusionItem xi in el)
            {
                string sValue = xi.Value;
                string sXiMsg = null;

                if (IsWhitespace(sValue))
                { sb.AppendFormat("Entry #{0} is empty.\r\n", nChecked); }
                else if (xi.Valid(out sXiMsg) == false)
                {
                    sb.AppendFormat("Entry #{0} is invalid (empty or bad RE).\r\n", nChecked);
                }
                else
                {
                    if (xi.MatchType == ExclusionItem.EType.Normal)
                    {
                        Uri uriTest = null;

                        if (IsUrlEncoded(sValue) == false)
                        {
                            sb.AppendFormat("Entry #{0} '{1}' is not properly URL encoded.\r\n",
                                nChecked, sValue);
                        }
                        else if (GetRelativeUri(sValue, out uriTest))
                        {
                            // The message shows the absolute URI that XLinkItem.GetUri builds from
                            // the base URI and the entry.
                            uriTest = XLinkItem.GetUri(uriBase, uriTest.ToString());

                            sb.AppendFormat("Entry #{0}: '{1}' generated from '{2}'.\r\n",
                                nChecked, uriTest, sValue);
                            nValid++;
                        }
                        else
                        {
                            sb.AppendFormat("Entry #{0} '{1}' is invalid.\r\n", nChecked, sValue);
                        }
                    }
                    else if (xi.MatchType == ExclusionItem.EType.RegExp)
                    {
                        sb.AppendFormat("Entry #{0}: '{1}' (regular expression)\r\n", nChecked, sValue);
                        nValid++;
                    }
                }
                nChecked++;
            }

            if (nChecked == 0)
            { sb.Append("<no entries>"); }

            sMsg = sb.ToString();
            // An item whose type is neither Normal nor RegExp is never counted as valid, so it
            // makes the result false.
            return (nChecked == nValid);
        }

        private bool Verify()
        {
            string sMsg = null;

            bool bVerify = VerifyExclusions(out sMsg);
            this.tbxMsgs.Text = sMsg;
            // A pink background marks a failed check. Setting Text also raises TextChanged, which
            // re-runs HandleActivation.
            this.tbxMsgs.BackColor = (bVerify) ? Color.LightGray : Color.Pink;

            this.butnOK.Enabled = bVerify;

            return bVerify;
        }

        private void HandleActivation()
        {
            // Delete and Update need the Tag index to fall inside the current row range, and Add
            // needs non-empty editor text.
            int nEdit = Convert.ToInt32(this.tbxValue.Tag);
            bool bInRange = ((nEdit >= 0) && (nEdit < this.lvwExclude.Items.Count));

            this.butnDelete.Enabled = this.butnUpdate.Enabled = bInRange;
            this.butnAdd.Enabled = !String.IsNullOrEmpty(this.tbxValue.Text);
        }

        private void FormExclude_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void FormExclude_Activated(object sender, EventArgs e)
        {
        }

        private void lvwExclude_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadExclusionItem();
            HandleActivation();
        }

        private ExclusionItem GetVerifyEditingItem()
        {
            ExclusionItem xiEditing = SaveExclusionItem();
            string sMsg = null;
            // An invalid edit shows the item's own message in a box and returns null, so callers
            // leave the rows unchanged.
            if (xiEditing.Valid(out sMsg) == false)
            {
                MessageBox.Show(this, sMsg, "Invalid Exclusion");
                xiEditing = null;
            }
            return xiEditing;
        }

        private void HandleAdd()
        {
            ExclusionItem xi = GetVerifyEditingItem();
            if (xi != null)
            { PutExclusionItem(-1, xi); }
            Verify();
            HandleActivation();
        }

        private void HandleDelete()
        {
            int nEdit = Convert.ToInt32(this.tbxValue.Tag);
            if (nEdit < 0)
            { return; }

            // Removing a row shifts the indices of later rows, so the editor is cleared and the
            // Tag reset rather than left pointing at a different row.
            if (nEdit < this.lvwExclude.Items.Count)
            { this.lvwExclude.Items.RemoveAt(nEdit); }
            ClearExclusionItem();
            Verify();
            HandleActivation();
        }

        private void HandleUpdate()
        {
            int nEdit = Convert.ToInt32(this.tbxValue.Tag);
            if ((nEdit >= 0) && (nEdit < this.lvwExclude.Items.Count))
            {
                ExclusionItem xi = GetVerifyEditingItem();
                if (xi != null)
                { PutExclusionItem(nEdit, xi); }
            }
            Verify();
            HandleActivation();
        }

        private void butnAdd_Click(object sender, EventArgs e)
        { HandleAdd(); }

        /// <summary>
        /// Runs as the dialog closes with OK, which Verify enables only after a passing check.
        /// </summary>
        private void butnOK_Click(object sender, EventArgs e)
        { this.lxiList = GetExclusions(); }

        private void butnDelete_Click(object sender, EventArgs e)
        { HandleDelete(); }

        private void butnUpdate_Click(object sender, EventArgs e)
        { HandleUpdate(); }

        private void tbxMsgs_TextChanged(object sender, EventArgs e)
        { HandleActivation(); }

        private void tbxValue_TextChanged(object sender, EventArgs e)
        { HandleActivation(); }
    }
}
