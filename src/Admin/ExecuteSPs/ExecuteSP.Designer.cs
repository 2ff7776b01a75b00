namespace ExecuteSPs
{
    partial class ExecuteSp
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtBrowseFilePath = new System.Windows.Forms.TextBox();
            this.BtnBowse = new System.Windows.Forms.Button();
            this.BtnExecuteSP = new System.Windows.Forms.Button();
            this.lblServer = new System.Windows.Forms.Label();
            this.lblDBFrom = new System.Windows.Forms.Label();
            this.lblDBTo = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtBrowseFilePath
            // 
            this.txtBrowseFilePath.Location = new System.Drawing.Point(16, 99);
            this.txtBrowseFilePath.Multiline = true;
            this.txtBrowseFilePath.Name = "txtBrowseFilePath";
            this.txtBrowseFilePath.Size = new System.Drawing.Size(247, 56);
            this.txtBrowseFilePath.TabIndex = 20;
            // 
            // BtnBowse
            // 
            this.BtnBowse.Location = new System.Drawing.Point(279, 99);
            this.BtnBowse.Name = "BtnBowse";
            this.BtnBowse.Size = new System.Drawing.Size(89, 42);
            this.BtnBowse.TabIndex = 21;
            this.BtnBowse.Tag = "3";
            this.BtnBowse.Text = "Browse";
            this.BtnBowse.UseVisualStyleBackColor = true;
            this.BtnBowse.Click += new System.EventHandler(this.BtnBowse_Click);
            // 
            // BtnExecuteSP
            // 
            this.BtnExecuteSP.Location = new System.Drawing.Point(184, 171);
            this.BtnExecuteSP.Name = "BtnExecuteSP";
            this.BtnExecuteSP.Size = new System.Drawing.Size(184, 44);
            this.BtnExecuteSP.TabIndex = 22;
            this.BtnExecuteSP.Tag = "3";
            this.BtnExecuteSP.Text = "Execute All SP";
            this.BtnExecuteSP.UseVisualStyleBackColor = true;
            this.BtnExecuteSP.Click += new System.EventHandler(this.BtnExecuteSP_Click);
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.BackColor = System.Drawing.Color.Transparent;
            this.lblServer.ForeColor = System.Drawing.Color.Blue;
            this.lblServer.Location = new System.Drawing.Point(13, 13);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(78, 13);
            this.lblServer.TabIndex = 23;
            this.lblServer.Text = "Server Name :-";
            // 
            // lblDBFrom
            // 
            this.lblDBFrom.AutoSize = true;
            this.lblDBFrom.BackColor = System.Drawing.Color.Transparent;
            this.lblDBFrom.ForeColor = System.Drawing.Color.Blue;
            this.lblDBFrom.Location = new System.Drawing.Point(13, 40);
            this.lblDBFrom.Name = "lblDBFrom";
            this.lblDBFrom.Size = new System.Drawing.Size(53, 13);
            this.lblDBFrom.TabIndex = 24;
            this.lblDBFrom.Text = "Database";
            // 
            // lblDBTo
            // 
            this.lblDBTo.AutoSize = true;
            this.lblDBTo.BackColor = System.Drawing.Color.Transparent;
            this.lblDBTo.ForeColor = System.Drawing.Color.Blue;
            this.lblDBTo.Location = new System.Drawing.Point(13, 66);
            this.lblDBTo.Name = "lblDBTo";
            this.lblDBTo.Size = new System.Drawing.Size(53, 13);
            this.lblDBTo.TabIndex = 25;
            this.lblDBTo.Text = "Database";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(13, 171);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(165, 46);
            this.label1.TabIndex = 26;
            this.label1.Text = "Note: If Database From to To Show then only Connection Sucess.";
            // 
            // ExecuteSp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 226);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblDBTo);
            this.Controls.Add(this.lblDBFrom);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.BtnExecuteSP);
            this.Controls.Add(this.txtBrowseFilePath);
            this.Controls.Add(this.BtnBowse);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(405, 265);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(405, 265);
            this.Name = "ExecuteSp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Execute SPs";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox txtBrowseFilePath;
        private System.Windows.Forms.Button BtnBowse;
        private System.Windows.Forms.Button BtnExecuteSP;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.Label lblDBFrom;
        private System.Windows.Forms.Label lblDBTo;
        private System.Windows.Forms.Label label1;
    }
}
