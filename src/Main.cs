namespace twitchtv_channel_watcher
{
	using System;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// The main window: one ChannelViewer tile per channel, restored from the cache at start and
	/// polled once a minute.
	/// </summary>
	public partial class Main : Form
	{
		/// <summary>
		/// Set by a tile once it has warned that Twitch's services changed, so the warning shows once.
		/// </summary>
		public static bool updatewarning = false;

		public Main()
		{
			InitializeComponent();
			Notification.instance = new Notification();
			foreach (string path in Directory.GetFiles(Helpers.TTVUserCachePath(), "*" + Helpers.TTVUserCacheFileExtension))
			{
				AddTile(ContentStream<TTVUserChannelData>.Read(path, true));
			}
		}

		void AddTile(TTVUserChannelData data)
		{
			ChannelViewer tile = new ChannelViewer();
			channels.Controls.Add(tile);
			tile.SetData(data);
			tile.PullChannel();
		}

		private void addchannel_Click(object sender, EventArgs e)
		{
			// An empty name adds nothing.
			string name = channelname.Text.Trim();
			if (name != "")
				AddTile(new TTVUserChannelData { channelname = name });
			channelname.Text = "";
		}

		private void polltimer_Tick(object sender, EventArgs e)
		{
			foreach (ChannelViewer tile in channels.Controls)
				tile.PullChannel();
		}
	}
}
