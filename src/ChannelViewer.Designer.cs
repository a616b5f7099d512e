namespace twitchtv_channel_watcher
{
	using System;
	using System.Windows.Forms;
    using System.Drawing;
	using System.ComponentModel;

	public partial class ChannelViewer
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
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "ChannelViewer";
			this.Size = new Size(100, 150);
			this.MouseLeave += new EventHandler(this.ChannelViewer_Leave);
			this.MouseHover += new EventHandler(this.ChannelViewer_MouseHover);
			this.ResumeLayout(false);
		}
	}
}
