/*
 * Shows a borderless, always-on-top about box with a background image from resources and three
 * transparent link areas, each of which opens a web page through the shell. Clicking a link, or
 * the form itself, closes the form. It has no control box, so clicking is the only way out.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;

namespace xoom.net
{	
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.LinkLabel linkLabelBlog;
		private System.Windows.Forms.LinkLabel linkLabelWebsite;
		private System.Windows.Forms.LinkLabel linkLabelXoom;
		private System.Windows.Forms.ToolTip toolTip;

		private System.ComponentModel.IContainer components;
		private string productUrl = "http://vendor.example/products/xoom/?xoom10";
		private string blogUrl = "http://vendor.example/blogs/author/?xoom10";
		private string websiteUrl = "http://vendor.example/?xoom10";

		public AboutForm()
		{
            InitializeComponent();
        }
        
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if( components != null )
					components.Dispose();
			base.Dispose( disposing );
		}
	
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.linkLabelWebsite = new System.Windows.Forms.LinkLabel();
			this.linkLabelBlog = new System.Windows.Forms.LinkLabel();
			this.linkLabelXoom = new System.Windows.Forms.LinkLabel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();

			this.linkLabelWebsite.BackColor = Color.Transparent;
			this.linkLabelWebsite.Cursor = Cursors.Hand;
			this.linkLabelWebsite.Location = new System.Drawing.Point(8, 248);
			this.linkLabelWebsite.Name = "linkLabelWebsite";
			this.linkLabelWebsite.Size = new System.Drawing.Size(288, 28);
			this.linkLabelWebsite.TabIndex = 1;
			this.toolTip.SetToolTip(this.linkLabelWebsite, "Visit vendor.example");
			this.linkLabelWebsite.Click += new System.EventHandler(this.linkLabelWebsite_Click);

			this.linkLabelBlog.BackColor = Color.Transparent;
			this.linkLabelBlog.Cursor = Cursors.Hand;
			this.linkLabelBlog.Location = new System.Drawing.Point(24, 212);
			this.linkLabelBlog.Name = "linkLabelBlog";
			this.linkLabelBlog.Size = new System.Drawing.Size(200, 16);
			this.linkLabelBlog.TabIndex = 0;
			this.toolTip.SetToolTip(this.linkLabelBlog, "Visit author's blog");
			this.linkLabelBlog.Click += new System.EventHandler(this.linkLabelBlog_Click);

			this.linkLabelXoom.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelXoom.Cursor = System.Windows.Forms.Cursors.Hand;
			this.linkLabelXoom.Location = new System.Drawing.Point(8, 4);
			this.linkLabelXoom.Name = "linkLabelXoom";
			this.linkLabelXoom.Size = new System.Drawing.Size(152, 44);
			this.linkLabelXoom.TabIndex = 2;
			this.toolTip.SetToolTip(this.linkLabelXoom, "Visit xoom's product website");
			this.linkLabelXoom.Click += new System.EventHandler(this.linkLabelXoom_Click);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = (System.Drawing.Image)(resources.GetObject("$this.BackgroundImage"));
			this.ClientSize = new System.Drawing.Size(302, 286);
			this.ControlBox = false;
			this.Controls.Add(this.linkLabelXoom);
			this.Controls.Add(this.linkLabelWebsite);
			this.Controls.Add(this.linkLabelBlog);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "about xoom";
			this.TopMost = true;
			this.Click += new System.EventHandler(this.AboutForm_Click);
			this.ResumeLayout(false);
		}

		private void AboutForm_Click(object sender, System.EventArgs e)
		{
			CloseForm();
		}

		private void linkLabelBlog_Click(object sender, System.EventArgs e)
		{
			// Process.Start hands the URL to the shell's default handler. CloseForm runs only if
			// that call returns without throwing.
			Process.Start( blogUrl );
			CloseForm();
		}

		private void linkLabelXoom_Click(object sender, System.EventArgs e)
		{
			Process.Start( productUrl );
			CloseForm();
		}

		private void linkLabelWebsite_Click(object sender, System.EventArgs e)
		{
			Process.Start( websiteUrl );
			CloseForm();
		}

		private void CloseForm()
		{
			Close();
		}
	}
}
