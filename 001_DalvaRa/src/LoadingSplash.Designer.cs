namespace DalvaRa
{
    partial class LoadingSplash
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadingSplash));
            this.lblLoginStatus = new System.Windows.Forms.Label();
            this.LoginProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblLoginStatus
            // 
            resources.ApplyResources(this.lblLoginStatus, "lblLoginStatus");
            this.lblLoginStatus.ForeColor = System.Drawing.Color.White;
            this.lblLoginStatus.Name = "lblLoginStatus";
            this.lblLoginStatus.UseWaitCursor = true;
            // 
            // LoginProgress
            // 
            resources.ApplyResources(this.LoginProgress, "LoginProgress");
            this.LoginProgress.Name = "LoginProgress";
            this.LoginProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.LoginProgress.UseWaitCursor = true;
            // 
            // LoadingSplash
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ControlBox = false;
            this.Controls.Add(this.lblLoginStatus);
            this.Controls.Add(this.LoginProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadingSplash";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblLoginStatus;
        private System.Windows.Forms.ProgressBar LoginProgress;
    }
}
