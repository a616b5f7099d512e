namespace twitchtv_channel_watcher
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	public partial class Notification
	{
		private IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.watch = new Timer(this.components);
			this.SuspendLayout();
			this.watch.Interval = 1000;
			this.watch.Enabled = true;
			this.watch.Tick += new EventHandler(this.watch_Tick);
			this.BackColor = Color.White;
			this.ClientSize = new Size(300, 150);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "Notification";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Channel status";
			this.TopMost = true;
			this.Click += new EventHandler(this.Notification_Click);
			this.ResumeLayout(false);
		}

		private Timer watch;
	}
}
