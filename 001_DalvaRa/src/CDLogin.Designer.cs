using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalvaRa
{
    partial class CDLogin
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::DalvaRa.CDLogin));
            this.LnkLblForgotPassword = new System.Windows.Forms.LinkLabel();
            this.PasswordTxtbx = new System.Windows.Forms.TextBox();
            this.LblPassword = new System.Windows.Forms.Label();
            this.UsernameTxtbx = new System.Windows.Forms.TextBox();
            this.LblUsername = new System.Windows.Forms.Label();
            this.BtnLogin = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LnkLblForgotPassword
            // 
            resources.ApplyResources(this.LnkLblForgotPassword, "LnkLblForgotPassword");
            this.LnkLblForgotPassword.BackColor = System.Drawing.Color.Transparent;
            this.LnkLblForgotPassword.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(84)))), ((int)(((byte)(123)))));
            this.LnkLblForgotPassword.Name = "LnkLblForgotPassword";
            this.LnkLblForgotPassword.TabStop = true;
            this.LnkLblForgotPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkLblForgotPassword_LinkClicked);
            // 
            // PasswordTxtbx
            // 
            resources.ApplyResources(this.PasswordTxtbx, "PasswordTxtbx");
            this.PasswordTxtbx.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(86)))), ((int)(((byte)(150)))), ((int)(((byte)(182)))));
            this.PasswordTxtbx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PasswordTxtbx.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.PasswordTxtbx.ForeColor = System.Drawing.Color.White;
            this.PasswordTxtbx.Name = "PasswordTxtbx";
            this.PasswordTxtbx.UseSystemPasswordChar = true;
            this.PasswordTxtbx.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PasswordTxtbx_KeyPress);
            // 
            // LblPassword
            // 
            resources.ApplyResources(this.LblPassword, "LblPassword");
            this.LblPassword.BackColor = System.Drawing.Color.Transparent;
            this.LblPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(98)))), ((int)(((byte)(147)))));
            this.LblPassword.Name = "LblPassword";
            // 
            // UsernameTxtbx
            // 
            resources.ApplyResources(this.UsernameTxtbx, "UsernameTxtbx");
            this.UsernameTxtbx.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(86)))), ((int)(((byte)(150)))), ((int)(((byte)(182)))));
            this.UsernameTxtbx.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.UsernameTxtbx.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.UsernameTxtbx.ForeColor = System.Drawing.Color.White;
            this.UsernameTxtbx.Name = "UsernameTxtbx";
            this.UsernameTxtbx.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UsernameTxtbx_KeyPress);
            // 
            // LblUsername
            // 
            resources.ApplyResources(this.LblUsername, "LblUsername");
            this.LblUsername.BackColor = System.Drawing.Color.Transparent;
            this.LblUsername.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(98)))), ((int)(((byte)(147)))));
            this.LblUsername.Name = "LblUsername";
            // 
            // BtnLogin
            // 
            resources.ApplyResources(this.BtnLogin, "BtnLogin");
            this.BtnLogin.BackColor = System.Drawing.Color.Transparent;
            this.BtnLogin.FlatAppearance.BorderSize = 0;
            this.BtnLogin.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.BtnLogin.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.BtnLogin.ForeColor = System.Drawing.Color.White;
            this.BtnLogin.Name = "BtnLogin";
            this.BtnLogin.UseVisualStyleBackColor = false;
            this.BtnLogin.Click += new System.EventHandler(this.BtnLogin_Click);
            // 
            // CDLogin
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::DalvaRa.Properties.Resources.LoginBG4;
            this.Controls.Add(this.BtnLogin);
            this.Controls.Add(this.LnkLblForgotPassword);
            this.Controls.Add(this.PasswordTxtbx);
            this.Controls.Add(this.LblPassword);
            this.Controls.Add(this.UsernameTxtbx);
            this.Controls.Add(this.LblUsername);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CDLogin";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CDLogin_FormClosing);
            this.Load += new System.EventHandler(this.CDLogin_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CDLogin_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private LinkLabel LnkLblForgotPassword;
        private TextBox PasswordTxtbx;
        private Label LblPassword;
        private TextBox UsernameTxtbx;
        private Label LblUsername;
        private Button BtnLogin;
    }
}
