namespace SiteVerify
{
    partial class FormExclude
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.butnOK = new System.Windows.Forms.Button();
            this.butnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbxUrl = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbxMsgs = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lvwExclude = new System.Windows.Forms.ListView();
            this.colhdrType = new System.Windows.Forms.ColumnHeader();
            this.colhdrValue = new System.Windows.Forms.ColumnHeader();
            this.cbxType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbxValue = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.butnAdd = new System.Windows.Forms.Button();
            this.butnDelete = new System.Windows.Forms.Button();
            this.butnUpdate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // butnOK
            // 
            this.butnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.butnOK.Location = new System.Drawing.Point(364, 9);
            this.butnOK.Name = "butnOK";
            this.butnOK.Size = new System.Drawing.Size(75, 23);
            this.butnOK.TabIndex = 0;
            this.butnOK.Text = "OK";
            this.butnOK.UseVisualStyleBackColor = true;
            this.butnOK.Click += new System.EventHandler(this.butnOK_Click);
            // 
            // butnCancel
            // 
            this.butnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butnCancel.Location = new System.Drawing.Point(364, 38);
            this.butnCancel.Name = "butnCancel";
            this.butnCancel.Size = new System.Drawing.Size(75, 23);
            this.butnCancel.TabIndex = 1;
            this.butnCancel.Text = "Cancel";
            this.butnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Base URL:";
            // 
            // tbxUrl
            // 
            this.tbxUrl.Location = new System.Drawing.Point(7, 25);
            this.tbxUrl.Name = "tbxUrl";
            this.tbxUrl.ReadOnly = true;
            this.tbxUrl.Size = new System.Drawing.Size(342, 21);
            this.tbxUrl.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Relative URLs to exclude:";
            // 
            // tbxMsgs
            // 
            this.tbxMsgs.Location = new System.Drawing.Point(7, 325);
            this.tbxMsgs.Multiline = true;
            this.tbxMsgs.Name = "tbxMsgs";
            this.tbxMsgs.ReadOnly = true;
            this.tbxMsgs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxMsgs.Size = new System.Drawing.Size(427, 110);
            this.tbxMsgs.TabIndex = 6;
            this.tbxMsgs.TabStop = false;
            this.tbxMsgs.TextChanged += new System.EventHandler(this.tbxMsgs_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 309);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Errors/Messages:";
            // 
            // lvwExclude
            // 
            this.lvwExclude.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colhdrType,
            this.colhdrValue});
            this.lvwExclude.FullRowSelect = true;
            this.lvwExclude.Location = new System.Drawing.Point(7, 73);
            this.lvwExclude.Name = "lvwExclude";
            this.lvwExclude.Size = new System.Drawing.Size(432, 159);
            this.lvwExclude.TabIndex = 8;
            this.lvwExclude.UseCompatibleStateImageBehavior = false;
            this.lvwExclude.View = System.Windows.Forms.View.Details;
            this.lvwExclude.SelectedIndexChanged += new System.EventHandler(this.lvwExclude_SelectedIndexChanged);
            // 
            // colhdrType
            // 
            this.colhdrType.Text = "Type";
            // 
            // colhdrValue
            // 
            this.colhdrValue.Text = "Value";
            this.colhdrValue.Width = 347;
            // 
            // cbxType
            // 
            this.cbxType.FormattingEnabled = true;
            this.cbxType.Items.AddRange(new object[] {
            "Normal",
            "Reg Exp"});
            this.cbxType.Location = new System.Drawing.Point(7, 251);
            this.cbxType.Name = "cbxType";
            this.cbxType.Size = new System.Drawing.Size(63, 21);
            this.cbxType.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 235);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Type:";
            // 
            // tbxValue
            // 
            this.tbxValue.Location = new System.Drawing.Point(76, 251);
            this.tbxValue.Name = "tbxValue";
            this.tbxValue.Size = new System.Drawing.Size(358, 21);
            this.tbxValue.TabIndex = 11;
            this.tbxValue.TextChanged += new System.EventHandler(this.tbxValue_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(73, 235);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Value:";
            // 
            // butnAdd
            // 
            this.butnAdd.Location = new System.Drawing.Point(76, 278);
            this.butnAdd.Name = "butnAdd";
            this.butnAdd.Size = new System.Drawing.Size(75, 23);
            this.butnAdd.TabIndex = 13;
            this.butnAdd.Text = "Add";
            this.butnAdd.UseVisualStyleBackColor = true;
            this.butnAdd.Click += new System.EventHandler(this.butnAdd_Click);
            // 
            // butnDelete
            // 
            this.butnDelete.Location = new System.Drawing.Point(217, 278);
            this.butnDelete.Name = "butnDelete";
            this.butnDelete.Size = new System.Drawing.Size(75, 23);
            this.butnDelete.TabIndex = 14;
            this.butnDelete.Text = "Delete";
            this.butnDelete.UseVisualStyleBackColor = true;
            this.butnDelete.Click += new System.EventHandler(this.butnDelete_Click);
            // 
            // butnUpdate
            // 
            this.butnUpdate.Location = new System.Drawing.Point(358, 278);
            this.butnUpdate.Name = "butnUpdate";
            this.butnUpdate.Size = new System.Drawing.Size(75, 23);
            this.butnUpdate.TabIndex = 15;
            this.butnUpdate.Text = "Update";
            this.butnUpdate.UseVisualStyleBackColor = true;
            this.butnUpdate.Click += new System.EventHandler(this.butnUpdate_Click);
            // 
            // FormExclude
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butnCancel;
            this.ClientSize = new System.Drawing.Size(450, 442);
            this.ControlBox = false;
            this.Controls.Add(this.butnUpdate);
            this.Controls.Add(this.butnDelete);
            this.Controls.Add(this.butnAdd);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tbxValue);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbxType);
            this.Controls.Add(this.lvwExclude);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbxMsgs);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbxUrl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.butnCancel);
            this.Controls.Add(this.butnOK);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormExclude";
            this.Text = "Relative URL Exclusions";
            this.Activated += new System.EventHandler(this.FormExclude_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormExclude_FormClosing);
            this.Load += new System.EventHandler(this.FormExclude_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button butnOK;
        private System.Windows.Forms.Button butnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbxUrl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbxMsgs;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListView lvwExclude;
        private System.Windows.Forms.ColumnHeader colhdrType;
        private System.Windows.Forms.ColumnHeader colhdrValue;
        private System.Windows.Forms.ComboBox cbxType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbxValue;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button butnAdd;
        private System.Windows.Forms.Button butnDelete;
        private System.Windows.Forms.Button butnUpdate;
    }
}
