namespace twitchtv_channel_watcher
{
	using System;
	using System.IO;

	public static class Helpers
	{
		public const string TTVUserCacheFileExtension = ".ttvuser";

		/// <summary>
		/// The channel cache folder under the user's application data folder, made when missing.
		/// </summary>
		public static string TTVUserCachePath()
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "twitchtv_channel_watcher", "cache");
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
