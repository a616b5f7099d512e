namespace twitchtv_channel_watcher
{
	using System.Collections.Generic;
	using System.Configuration;
	using System.Drawing;

	public static class Globals
	{
		// Placeholder status icons, one solid colour each.
		public static Image checking = SolidIcon(Color.Gold);
		public static Image online = SolidIcon(Color.LimeGreen);
		public static Image notonline = SolidIcon(Color.Firebrick);
		public static Credentials credentials = new Credentials();

		static Image SolidIcon(Color color)
		{
			Bitmap icon = new Bitmap(25, 25);
			using (Graphics g = Graphics.FromImage(icon))
			{
				g.Clear(color);
			}
			return icon;
		}
	}

	/// <summary>
	/// The appSettings of Program.exe.config, read at start: "twitchapiversion" and "clientid".
	/// </summary>
	public class Credentials
	{
		public Dictionary<string, string> items = new Dictionary<string, string>();

		public Credentials()
		{
			foreach (string key in ConfigurationManager.AppSettings)
				items[key] = ConfigurationManager.AppSettings[key];
		}
	}
}
