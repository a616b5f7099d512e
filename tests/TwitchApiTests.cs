/*
 * Checks the channel tiles against the HTTP server from TwitchApi.Program, whose answers come from
 * a channels file that each test rewrites. TwitchApiStandIn starts that server once per run and
 * points Settings.Default and Globals.credentials at it. Tests add a channel through a new Main,
 * join the tile's two threads, then check its state and its cache file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using twitchtv_channel_watcher;
using twitchtv_channel_watcher.Properties;
using Xunit;

/// <summary>
/// Starts the Twitch API stand-in once, on a free port, and points the program at it.
/// </summary>
static class TwitchApiStandIn
{
	/// <summary>
	/// GetTempFileName creates the file at once; Channels overwrites it whole, and the server
	/// rereads it on every request.
	/// </summary>
	static string channelsfile = Path.GetTempFileName();

	static TwitchApiStandIn()
	{
		int port = FreePort();
		// Main loops forever, so it runs on a background thread that ends with the test process.
		new Thread(() => TwitchApi.Program.Main(new[] { port.ToString(), channelsfile })) { IsBackground = true }.Start();
		Settings.Default["apiurl"] = "http://127.0.0.1:" + port + "/kraken/";
		Globals.credentials.items["twitchapiversion"] = "application/vnd.twitchtv.v5+json";
		Globals.credentials.items["clientid"] = "Client-ID:test";
		// Up to 50 connect tries, 100 ms apart (about five seconds), wait for the listener; if
		// every try fails, the constructor still returns.
		for (int i = 0; i < 50; i++)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Close();
				return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
	}

	public static int FreePort()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		return port;
	}

	public static void Channels(string json)
	{
		File.WriteAllText(channelsfile, json);
	}
}

public class TwitchApiTests
{
	const string Live = @"{""channel"": {""live"": true, ""title"": ""Live title"", ""viewers"": 7}}";
	const string Offline = @"{""channel"": {""live"": false}}";

	/// <summary>
	/// Adds the channel through the main window and waits for the tile's downloads.
	/// </summary>
	static ChannelViewer Add(string name)
	{
		// A new Main also restores cached tiles, so callers first switch to an empty cache, which
		// leaves the added tile at index 0.
		Main main = new Main();
		ProgramTests.AddChannel(main, name);
		ChannelViewer tile = (ChannelViewer)main.channels.Controls[0];
		Join(tile);
		return tile;
	}

	static void Join(ChannelViewer tile)
	{
		// Each field must hold a thread by now, or Join throws on null.
		foreach (string thread in new[] { "pullprofilethread", "pullchannelthread" })
			((Thread)typeof(ChannelViewer).GetField(thread, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tile)).Join();
	}

	[Fact]
	public void AddingAChannelCachesItsPicture()
	{
		string cache = ProgramTests.NewCacheFolder();
		TwitchApiStandIn.Channels(Offline);

		ChannelViewer tile = Add("channel");

		byte[] cached = ContentStream<TTVUserChannelData>.Read(Path.Combine(cache, "channel" + Helpers.TTVUserCacheFileExtension), true).profileimage;
		// The users answer points logo at a 300x300 PNG, so a width of 300 shows the logo was
		// downloaded and cached under the channel's name.
		Assert.Equal(300, Image.FromStream(new MemoryStream(cached)).Width);
		Assert.Equal(cached, tile.data.profileimage);
	}

	[Fact]
	public void PollOfALiveChannelGivesItsStream()
	{
		ProgramTests.NewCacheFolder();
		TwitchApiStandIn.Channels(Live);

		ChannelViewer tile = Add("channel");

		Assert.True(tile.online);
		Assert.Equal("Live title", tile.title);
		// Viewers is kept as text; 320 is the width of the medium preview, 320x180.
		Assert.Equal("7", tile.viewers);
		Assert.Equal(320, tile.realtimepreview.Width);
	}

	[Fact]
	public void PollOfAnOfflineChannelLeavesItOffline()
	{
		ProgramTests.NewCacheFolder();
		TwitchApiStandIn.Channels(Offline);

		ChannelViewer tile = Add("channel");

		Assert.False(tile.online);
		Assert.Null(tile.realtimepreview);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AStatusChangeIsNotifiedOnceOnTheSecondPollWhenShownotesIsOn(bool shownotes)
	{
		Settings.Default["shownotes"] = shownotes;
		ProgramTests.NewCacheFolder();
		TwitchApiStandIn.Channels(Live);

		ChannelViewer tile = Add("channel");
		// The first poll sets the state without a notice; only the change found by the second poll
		// may add the tile.
		Assert.DoesNotContain(tile, Notification.data);
		TwitchApiStandIn.Channels(Offline);
		tile.PullChannel();
		Join(tile);

		Assert.False(tile.online);
		Assert.Equal(shownotes ? 1 : 0, Notification.data.Count(t => t == tile));
		// Settings.Default is shared, so shownotes goes back to its default for later tests.
		Settings.Default["shownotes"] = true;
	}

	[Fact]
	public void AChannelTheServiceDoesNotKnowStaysOfflineAndUncached()
	{
		string cache = ProgramTests.NewCacheFolder();
		TwitchApiStandIn.Channels("{}");

		ChannelViewer tile = Add("unknown");

		Assert.False(tile.online);
		// An empty map makes the server answer 404 to every path.
		Assert.Empty(Directory.GetFiles(cache));
	}

	/// <summary>
	/// Answers the tile's one request with a body the stand-in never gives, and runs the tile's
	/// operation on the test's thread, so that an exception fails the test instead of ending the host.
	/// </summary>
	[Theory]
	[InlineData("pullprofilepictureoperation", @"{""name"": ""channel"", ""logo"": null}", false)]
	[InlineData("pullprofilepictureoperation", @"{""name"": ""channel""}", true)]
	[InlineData("pullchanneloperation", "", false)]
	public void AnAnswerWithoutALogoOrWithoutALineLeavesTheTileOfflineWithoutAPicture(string operation, string answer, bool warned)
	{
		string url = "http://127.0.0.1:" + TwitchApiStandIn.FreePort() + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		new Thread(() =>
		{
			HttpListenerResponse response = listener.GetContext().Response;
			byte[] body = Encoding.UTF8.GetBytes(answer);
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}) { IsBackground = true }.Start();
		// apiurl and updatewarning are restored in finally, so later tests reach the server again
		// and start unwarned.
		object standin = Settings.Default["apiurl"];
		Settings.Default["apiurl"] = url + "kraken/";
		Main.updatewarning = warned;
		ProgramTests.NewCacheFolder();
		ChannelViewer tile = new ChannelViewer { data = new TTVUserChannelData { channelname = "channel" } };
		try
		{
			// Invoke wraps any exception from the operation in TargetInvocationException, which
			// fails the test.
			typeof(ChannelViewer).GetMethod(operation, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tile, null);
		}
		finally
		{
			Settings.Default["apiurl"] = standin;
			Main.updatewarning = false;
			listener.Close();
		}

		Assert.False(tile.online);
		Assert.Null(tile.profileimage);
	}
}
