/*
 * Shows license text, read as RTF from the "eula.rtf" resource, in a read-only box when the form
 * loads, and opens any link clicked in it. Accept and Cancel set DialogResult to OK or Cancel;
 * with the control box hidden, they are the form's own way to close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using System.Diagnostics;
using ZenraTra.Forms;

namespace SiteVerify {
    public class FormEula : Form {
        private IContainer components;
        private RichTextBox rchtbxEula;
        private Button butnAccept;
        private Button butnCancel;

        public FormEula() {
            InitializeComponent();
        }

        private void LoadEulaText() {
            ResHelper getRsrc = new ResHelper();
	        string s = getRsrc.GetResourceString("eula.rtf");

            rchtbxEula.Rtf = s;
            
            // This runs once, from the Load handler, after the text is in place.
            rchtbxEula.LinkClicked += new LinkClickedEventHandler(rchtbxEula_LinkClicked);
        }

        private void rchtbxEula_LinkClicked(object sender, LinkClickedEventArgs e) {
            string url = e.LinkText;

            Process.Start(url);
        }

        private void FormEula_Load(object sender, EventArgs e) {
            LoadEulaText();
        }

        protected override void Dispose(bool disposing) {
            // InitializeComponent never assigns components, so only the base disposal does work
            // here.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.rchtbxEula = new System.Windows.Forms.RichTextBox();
            this.butnAccept = new System.Windows.Forms.Button();
            this.butnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rchtbxEula
            // 
            this.rchtbxEula.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.rchtbxEula.BackColor = System.Drawing.Color.Beige;
            this.rchtbxEula.Location = new System.Drawing.Point(3, 13);
            this.rchtbxEula.Name = "rchtbxEula";
            this.rchtbxEula.ReadOnly = true;
            this.rchtbxEula.Size = new System.Drawing.Size(531, 477);
            this.rchtbxEula.TabIndex = 0;
            this.rchtbxEula.Text = "";
            // 
            // butnAccept
            // 
            this.butnAccept.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.butnAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.butnAccept.Location = new System.Drawing.Point(146, 496);
            this.butnAccept.Name = "butnAccept";
            this.butnAccept.Size = new System.Drawing.Size(87, 25);
            this.butnAccept.TabIndex = 1;
            this.butnAccept.Text = "Accept";
            this.butnAccept.UseVisualStyleBackColor = true;
            // 
            // butnCancel
            // 
            this.butnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.butnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butnCancel.Location = new System.Drawing.Point(303, 496);
            this.butnCancel.Name = "butnCancel";
            this.butnCancel.Size = new System.Drawing.Size(87, 25);
            this.butnCancel.TabIndex = 2;
            this.butnCancel.Text = "Cancel";
            this.butnCancel.UseVisualStyleBackColor = true;
            // 
            // FormEula
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(549, 524);
            this.ControlBox = false;
            this.Controls.Add(this.butnCancel);
            this.Controls.Add(this.butnAccept);
            this.Controls.Add(this.rchtbxEula);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormEula";
            this.Text = "SiteVerify End User License Agreement";
            this.Load += new System.EventHandler(this.FormEula_Load);
            this.ResumeLayout(false);
        }
    }
}
