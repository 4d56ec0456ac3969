/*
 * Wraps the update dialog, whose controls the designer creates. After that, the constructor
 * replaces each caption with a localized string, and the runner then drives the form through its
 * public members. Button clicks are raised as the UpdateConfirmed and UpdateDenied events. Log
 * lines are appended to the read-only rich text box, and two write-only properties clamp progress
 * before setting the bars. ChangeStatusToUpdate and ChangeStatusToClose relabel the close button,
 * so one button serves as cancel during an update and as close afterward.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace RentaZo.UpdateRunner
{
    public partial class AutoUpdateForm : Form
    {
        public delegate void UpdateResultHandler();

        public event UpdateResultHandler UpdateConfirmed;
        public event UpdateResultHandler UpdateDenied;

        public AutoUpdateForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes into controls that only exist
            // once the designer code has created them.
            LocalizeContent();
        }

        private void LocalizeContent()
        {
            this.Text = UpdateResourceManager.GetString("AutoUpdateForm.Text");
            lblCurrent.Text = UpdateResourceManager.GetString("AutoUpdateForm.lblCurrent.Text");
            lblGlobal.Text = UpdateResourceManager.GetString("AutoUpdateForm.lblGlobal.Text");
            lblStatus.Text = UpdateResourceManager.GetString("AutoUpdateForm.lblStatus.Text");
            cbCloseOnFinish.Text = UpdateResourceManager.GetString("AutoUpdateForm.cbCloseOnFinish.Text");
            btnClose.Text = UpdateResourceManager.GetString("AutoUpdateForm.btnClose.Text");
            btnUpdate.Text = UpdateResourceManager.GetString("AutoUpdateForm.btnUpdate.Text");
            gbProgress.Text = UpdateResourceManager.GetString("AutoUpdateForm.gbProgress.Text");
        }

		public void LogMessage(string message)
		{
			rtbLog.SelectionColor = Color.Black;
			// Assigning SelectedText at the caret inserts the text with the selection color just
			// set, so each line keeps its own black or red color.
			rtbLog.SelectedText = message + "\n";
			rtbLog.ScrollToCaret();
		}

		public void LogError(string message)
		{
			rtbLog.SelectionColor = Color.Red;
			rtbLog.SelectedText = message + "\n";
			rtbLog.ScrollToCaret();
		}

		public void ChangeStatusToUpdate()
		{
			btnClose.Enabled = true;
			btnClose.Text = UpdateResourceManager.GetString("AutomaticUpdate.Cancel");
			btnUpdate.Visible = false;
			btnUpdate.Enabled = false;
		}

        public void ChangeStatusToClose()
        {
            btnClose.Text = UpdateResourceManager.GetString("AutomaticUpdate.Close");
        }

		public int GlobalProgress
		{
			set
			{
				int progress = value;
				// ProgressBar.Value throws outside Minimum..Maximum, which keep their defaults of
				// 0 and 100 here. So 150 becomes 100 and -5 becomes 0; the runner's size-based
				// estimates can exceed 100.
				progress = (progress < 0) ? 0 : progress;
				progress = (progress > 100) ? 100 : progress;
				pbGlobal.Value = progress;
			}
		}

		public int CurrentProgress
		{
			set
			{
				int progress = value;
				progress = (progress < 0) ? 0 : progress;
				progress = (progress > 100) ? 100 : progress;
				pbCurrent.Value = progress;
			}
		}

		public bool CloseOnFinish
		{
			get
			{
				return cbCloseOnFinish.Checked;
			}
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			UpdateConfirmed();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
            UpdateDenied();
		}
	}
}
