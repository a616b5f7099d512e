namespace twitchtv_channel_watcher
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Lists the tiles whose status changed. Poll threads add to data, so the window's own timer
	/// watches it on the UI thread and shows the window. A click empties data and hides it.
	/// </summary>
	public partial class Notification : Form
	{
		public static List<ChannelViewer> data = new List<ChannelViewer>();
		public static Notification instance;

		public Notification()
		{
			InitializeComponent();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int y = 5;
			foreach (ChannelViewer tile in data.ToArray())
			{
				e.Graphics.DrawString(tile.data.channelname + (tile.online ? " is now online" : " is now offline"), Font, Brushes.Black, 5, y);
				y += 20;
			}
		}

		private void watch_Tick(object sender, EventArgs e)
		{
			if (data.Count > 0 && !Visible)
			{
				Rectangle screen = Screen.PrimaryScreen.WorkingArea;
				Location = new Point(screen.Right - Width, screen.Bottom - Height);
				Show();
			}
		}

		private void Notification_Click(object sender, EventArgs e)
		{
			data.Clear();
			Hide();
		}
	}
}
