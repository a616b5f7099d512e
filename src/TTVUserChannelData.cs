namespace twitchtv_channel_watcher
{
	/// <summary>
	/// What the cache keeps of a channel. Public get/set properties, so that the serializer keeps them.
	/// </summary>
	public class TTVUserChannelData
	{
		public string channelname { get; set; }
		/// <summary>
		/// The profile picture file's bytes, null until downloaded.
		/// </summary>
		public byte[] profileimage { get; set; }
	}
}
