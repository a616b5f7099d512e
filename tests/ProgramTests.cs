/*
 * Drives the main window, the cache and the controls through xUnit, raising their protected event
 * methods by reflection instead of real input. The tests share static state: the XDG_CONFIG_HOME
 * variable, Settings.Default, Globals.credentials and Notification.data. That is why parallel runs
 * are off and why tests that touch the cache start with a new folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using twitchtv_channel_watcher;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
	/// <summary>
	/// Runs before every test and clears the channels map; its first use also starts the server in
	/// TwitchApiStandIn's static constructor.
	/// </summary>
	public ProgramTests()
	{
		TwitchApiStandIn.Channels("{}");
	}

	/// <summary>
	/// Points the application data folder (under Mono, XDG_CONFIG_HOME) at a new empty folder and
	/// returns the program's cache folder in it.
	/// </summary>
	internal static string NewCacheFolder()
	{
		// A GUID name makes the folder new on every call, and TTVUserCachePath then creates the
		// cache folder inside it.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		return Helpers.TTVUserCachePath();
	}

	internal static void Raise(Control control, string handler)
	{
		// Invoke dispatches virtually, so an override in ButtonLabel or ChannelViewer runs, and
		// the raised event fires handlers such as addchannel_Click.
		typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
	}

	internal static void AddChannel(Main main, string name)
	{
		main.channelname.Text = name;
		// The text must be set before the click, which trims it and then clears the box.
		Raise(main.addchannel, "OnClick");
	}

	internal static byte[] Png()
	{
		using (Bitmap picture = new Bitmap(4, 4))
		using (MemoryStream ms = new MemoryStream())
		{
			picture.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			return ms.ToArray();
		}
	}

	[Fact]
	public void StartRestoresATilePerCacheFile()
	{
		string cache = NewCacheFolder();
		// Written in binary form, the same form Main's constructor reads with.
		foreach (string name in new[] { "first", "second" })
			ContentStream<TTVUserChannelData>.Write(new TTVUserChannelData { channelname = name, profileimage = Png() }, Path.Combine(cache, name + Helpers.TTVUserCacheFileExtension), true);

		ChannelViewer[] tiles = new Main().channels.Controls.Cast<ChannelViewer>().ToArray();

		// GetFiles gives no set order, hence the sort before comparing.
		Assert.Equal(new[] { "first", "second" }, tiles.Select(t => t.data.channelname).OrderBy(n => n));
		Assert.All(tiles, t => Assert.NotNull(t.profileimage));
	}

	[Fact]
	public void AddingAChannelAddsATileAndAnEmptyNameNone()
	{
		NewCacheFolder();
		Main main = new Main();

		// A lone space trims to empty, so the later add gives the only tile, at index 0.
		AddChannel(main, " ");
		Assert.Empty(main.channels.Controls);
		AddChannel(main, "newchannel");
		Assert.Equal("newchannel", ((ChannelViewer)main.channels.Controls[0]).data.channelname);
		Assert.Single(main.channels.Controls);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ContentStreamReadsBackWhatItWrote(bool binary)
	{
		string path = Path.Combine(NewCacheFolder(), "channel" + Helpers.TTVUserCacheFileExtension);
		byte[] picture = Png();
		ContentStream<TTVUserChannelData>.Write(new TTVUserChannelData { channelname = "channel", profileimage = picture }, path, binary);

		TTVUserChannelData data = ContentStream<TTVUserChannelData>.Read(path, binary);

		Assert.Equal("channel", data.channelname);
		Assert.Equal(picture, data.profileimage);
		// A file holding another type reads back as null.
		ContentStream<string>.Write("text", path, binary);
		Assert.Null(ContentStream<TTVUserChannelData>.Read(path, binary));
	}

	[Fact]
	public void ButtonLabelTakesItsHoverColourOnEnterAndTheOtherOnLeave()
	{
		ButtonLabel label = new ButtonLabel { _MouseOverColor = Color.Red, _MouseLeaveColor = Color.Blue };

		Raise(label, "OnMouseEnter");
		Assert.Equal(Color.Red, label.ForeColor);
		Raise(label, "OnMouseLeave");
		Assert.Equal(Color.Blue, label.ForeColor);
	}

	[Fact]
	public void TileHoversWhileTheMouseRestsOnIt()
	{
		ChannelViewer tile = new ChannelViewer();

		// Hover, raised once the mouse rests, sets the flag; leave clears it.
		Raise(tile, "OnMouseHover");
		Assert.True(tile.hovering);
		Raise(tile, "OnMouseLeave");
		Assert.False(tile.hovering);
	}
}
