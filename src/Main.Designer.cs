namespace twitchtv_channel_watcher
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	public partial class Main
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
			this.channels = new FlowLayoutPanel();
			this.channelname = new TextBox();
			this.addchannel = new ButtonLabel();
			this.polltimer = new Timer(this.components);
			this.SuspendLayout();
			this.channels.Dock = DockStyle.Fill;
			this.channels.AutoScroll = true;
			this.channelname.Dock = DockStyle.Bottom;
			this.addchannel.Dock = DockStyle.Bottom;
			this.addchannel.Text = "Add channel";
			this.addchannel.TextAlign = ContentAlignment.MiddleCenter;
			this.addchannel._MouseOverColor = Color.RoyalBlue;
			this.addchannel._MouseLeaveColor = Color.Black;
			this.addchannel.Click += new EventHandler(this.addchannel_Click);
			this.polltimer.Interval = 60 * 1000;
			this.polltimer.Enabled = true;
			this.polltimer.Tick += new EventHandler(this.polltimer_Tick);
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(640, 400);
			this.Controls.Add(this.channels);
			this.Controls.Add(this.channelname);
			this.Controls.Add(this.addchannel);
			this.Name = "Main";
			this.Text = "Twitch channel watcher";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		internal FlowLayoutPanel channels;
		internal TextBox channelname;
		internal ButtonLabel addchannel;
		private Timer polltimer;
	}
}
