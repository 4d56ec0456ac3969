namespace RentaZo.UpdateRunner
{
    partial class AutoUpdateForm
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
            this.btnUpdate = new System.Windows.Forms.Button();
            this.pbCurrent = new System.Windows.Forms.ProgressBar();
            this.pbGlobal = new System.Windows.Forms.ProgressBar();
            this.btnClose = new System.Windows.Forms.Button();
            this.cbCloseOnFinish = new System.Windows.Forms.CheckBox();
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.gbProgress = new System.Windows.Forms.GroupBox();
            this.lblCurrent = new System.Windows.Forms.Label();
            this.lblGlobal = new System.Windows.Forms.Label();
            this.gbProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnUpdate
            // 
            this.btnUpdate.Location = new System.Drawing.Point(136, 159);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(131, 23);
            this.btnUpdate.TabIndex = 1;
            this.btnUpdate.Text = "Install updates";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // pbCurrent
            // 
            this.pbCurrent.Location = new System.Drawing.Point(87, 41);
            this.pbCurrent.Name = "pbCurrent";
            this.pbCurrent.Size = new System.Drawing.Size(298, 12);
            this.pbCurrent.TabIndex = 5;
            // 
            // pbGlobal
            // 
            this.pbGlobal.Location = new System.Drawing.Point(87, 17);
            this.pbGlobal.Name = "pbGlobal";
            this.pbGlobal.Size = new System.Drawing.Size(298, 12);
            this.pbGlobal.TabIndex = 4;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(273, 159);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(124, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Remind me later";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // cbCloseOnFinish
            // 
            this.cbCloseOnFinish.AutoSize = true;
            this.cbCloseOnFinish.Location = new System.Drawing.Point(6, 163);
            this.cbCloseOnFinish.Name = "cbCloseOnFinish";
            this.cbCloseOnFinish.Size = new System.Drawing.Size(98, 17);
            this.cbCloseOnFinish.TabIndex = 3;
            this.cbCloseOnFinish.Text = "Close on fonish";
            this.cbCloseOnFinish.UseVisualStyleBackColor = true;
            // 
            // rtbLog
            // 
            this.rtbLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtbLog.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtbLog.Location = new System.Drawing.Point(64, 9);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.ReadOnly = true;
            this.rtbLog.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.rtbLog.Size = new System.Drawing.Size(333, 72);
            this.rtbLog.TabIndex = 8;
            this.rtbLog.TabStop = false;
            this.rtbLog.Text = "";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(3, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(55, 13);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "Staus";
            // 
            // gbProgress
            // 
            this.gbProgress.Controls.Add(this.pbCurrent);
            this.gbProgress.Controls.Add(this.pbGlobal);
            this.gbProgress.Controls.Add(this.lblCurrent);
            this.gbProgress.Controls.Add(this.lblGlobal);
            this.gbProgress.Location = new System.Drawing.Point(6, 87);
            this.gbProgress.Name = "gbProgress";
            this.gbProgress.Size = new System.Drawing.Size(391, 66);
            this.gbProgress.TabIndex = 9;
            this.gbProgress.TabStop = false;
            this.gbProgress.Text = "Progress";
            // 
            // lblCurrent
            // 
            this.lblCurrent.Location = new System.Drawing.Point(6, 40);
            this.lblCurrent.Name = "lblCurrent";
            this.lblCurrent.Size = new System.Drawing.Size(75, 13);
            this.lblCurrent.TabIndex = 3;
            this.lblCurrent.Text = "Current";
            // 
            // lblGlobal
            // 
            this.lblGlobal.Location = new System.Drawing.Point(6, 16);
            this.lblGlobal.Name = "lblGlobal";
            this.lblGlobal.Size = new System.Drawing.Size(75, 13);
            this.lblGlobal.TabIndex = 0;
            this.lblGlobal.Text = "Global";
            // 
            // AutoUpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(401, 298);
            this.ControlBox = false;
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.cbCloseOnFinish);
            this.Controls.Add(this.rtbLog);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.gbProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AutoUpdateForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RentaZo Automatic Update";
            this.gbProgress.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.ProgressBar pbCurrent;
        private System.Windows.Forms.ProgressBar pbGlobal;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.CheckBox cbCloseOnFinish;
        private System.Windows.Forms.RichTextBox rtbLog;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.GroupBox gbProgress;
        private System.Windows.Forms.Label lblCurrent;
        private System.Windows.Forms.Label lblGlobal;
    }
}
