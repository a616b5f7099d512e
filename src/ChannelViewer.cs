/*
 * A tile control that shows one channel and polls the service on background threads. SetData takes
 * the channel record and either decodes its cached profile picture or starts a download, which
 * writes the record back to the cache file. PullChannel polls the stream endpoint to set online,
 * title, viewers and a preview image, then notifies when the online state changes after the first
 * poll. OnPaint draws from these fields, and realtimepreview is shared with the poll thread under
 * a lock on the control.
 */
namespace twitchtv_channel_watcher
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using System.Net;
	using System.Threading;
	using System.IO;
	using Newtonsoft.Json;

	public partial class ChannelViewer : UserControl
	{
		public TTVUserChannelData data;
		public int hoverindex;
		public Image profileimage;
		public Image realtimepreview;
		public string gameplaying;
		public string viewers;
		public string title;
		public string screencapurl;
		public bool online = false;
		public bool hovering;
		public bool notify = false;
		/// <summary>
		/// Online state after the previous completed poll, compared with online to detect a change
		/// worth a notification.
		/// </summary>
		private bool lastonline;
		private Thread pullchannelthread;
		private Thread pullprofilethread;
		private HttpWebRequest pullchannelrequest;
		private HttpWebRequest pullprofilerequest;
		private HttpWebRequest pullprofileimagerequest;
		/// <summary>
		/// Set by PullChannel until a response arrives or the poll fails; OnPaint then draws the
		/// checking icon in place of the status icon.
		/// </summary>
		public bool checking = false;
		/// <summary>
		/// True until the first poll ends, so that poll only records lastonline.
		/// </summary>
		private bool firstrun = true;
		#region User controls code

		public ChannelViewer()
		{
			InitializeComponent();
		}
		/// <summary>
		/// On collection, stops running fetch threads and aborts their requests; the operations
		/// null their request fields in finally blocks.
		/// </summary>
		~ChannelViewer()
		{
			if (pullchannelthread != null && pullchannelthread.IsAlive)
			{
				pullchannelthread.Abort();
			}
			if (pullprofilethread != null && pullprofilethread.IsAlive)
			{
				pullprofilethread.Abort();
			}
			if (pullchannelrequest != null)
			{
				pullchannelrequest.Abort();
			}
			if (pullprofilerequest != null)
			{
				pullprofilerequest.Abort();
			}
			if (pullprofileimagerequest != null)
			{
				pullprofileimagerequest.Abort();
			}
		}
		#endregion

		public void SetData(TTVUserChannelData data)
		{
			this.data = data;
			// Without cached bytes the picture downloads in the background and profileimage stays
			// null until then.
			if (data.profileimage == null)
				PullProfilePicture();
			else
			{
				using (MemoryStream ms = new MemoryStream(data.profileimage))
				{
					profileimage = Image.FromStream(ms);
				}
			}
			ResetSize();
		}

		public void ResetSize()
		{
			SizeF textsize;

			using (Graphics g = this.CreateGraphics())
			{
				textsize = g.MeasureString(data.channelname, Font);
				// Defaults
				Size = new Size(150, 150);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
		}
		
		/// <summary>
		/// Each layout shares a 26-pixel white bar on top, a 25 by 25 icon at its left and text
		/// from x = 26 to clear the icon; while checking, the checking icon replaces the status
		/// icon.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (online)
			{
				if (!hovering)
				{
					// On a 150 by 150 tile the image spans x and y from 10 to 150, reaching the
					// right and bottom edges.
					if (profileimage != null)
						e.Graphics.DrawImage(profileimage, new Rectangle(10, 10, Width - 10, Height - 10));
					using (SolidBrush backtext = new SolidBrush(Color.White))
					{
						e.Graphics.FillRectangle(backtext, new Rectangle(0, 0, Width, 26));
						backtext.Color = Color.Black;
						e.Graphics.DrawString(data.channelname, Font, backtext, new PointF(26, 6.25f));
					}
					if (checking)
					{
						e.Graphics.DrawImage(Globals.checking, new Rectangle(0, 0, 25, 25));
					}
					else
						e.Graphics.DrawImage(Globals.online, new Rectangle(0, 0, 25, 25));
				}
				else
				{
					// The poll thread disposes the preview under the same lock.
					lock (this)
						if (realtimepreview != null)
							e.Graphics.DrawImage(realtimepreview, new Rectangle(10, 10, Width - 10, Height - 10));
					using (SolidBrush backtext = new SolidBrush(Color.White))
					{
						e.Graphics.FillRectangle(backtext, new Rectangle(0, 0, Width, 26));
						backtext.Color = Color.Black;
						if (!string.IsNullOrEmpty(title))
						e.Graphics.DrawString(title, Font, backtext, new PointF(26, 6.25f));
					}
					if (checking)
					{
						e.Graphics.DrawImage(Globals.checking, new Rectangle(0, 0, 25, 25));
					}
					else
						e.Graphics.DrawImage(Globals.online, new Rectangle(0, 0, 25, 25));
				}
			}
			else
			{
				if (profileimage != null)
					e.Graphics.DrawImage(profileimage, new Rectangle(10, 10, Width - 10, Height - 10));
				using (SolidBrush backtext = new SolidBrush(Color.White))
				{
					e.Graphics.FillRectangle(backtext, new Rectangle(0, 0, Width, 26));
					backtext.Color = Color.Black;
					e.Graphics.DrawString(data.channelname, Font, backtext, new PointF(26, 6.25f));
				}
				if (checking)
				{
					e.Graphics.DrawImage(Globals.checking, new Rectangle(0, 0, 25, 25));
				}
				else
					e.Graphics.DrawImage(Globals.notonline, new Rectangle(0, 0, 25, 25));
			}
		}

		public void PullProfilePicture()
		{
			// Fetches only when no bytes are cached; a running fetch is aborted with its request
			// and replaced.
			if (data.profileimage == null)
			{
				// pull picture here.
				if (pullprofilethread != null && pullprofilethread.IsAlive)
				{
					pullprofilethread.Abort();
					if (pullprofilerequest != null)
						pullprofilerequest.Abort();
				}
				pullprofilethread = new Thread(new ThreadStart(pullprofilepictureoperation));
				pullprofilethread.Start();
			}
			Invalidate();
		}
		void pullprofilepictureoperation()
		{
			pullprofilerequest = (HttpWebRequest)WebRequest.Create(String.Format("{0}users/{1}", Properties.Settings.Default.apiurl, data.channelname));
			pullprofilerequest.Accept = Globals.credentials.items["twitchapiversion"];
			// The clientid credential is split at ':', first piece as header name and last as
			// value; "a:b" gives header a with value b, and a string without ':' is used as both.
			pullprofilerequest.Headers.Add(Globals.credentials.items["clientid"].Split(':').First(), Globals.credentials.items["clientid"].Split(':').Last());
			pullprofilerequest.Timeout = 20 * 1000;
			try
			{
				using (TextReader tr = new StreamReader(pullprofilerequest.GetResponse().GetResponseStream()))
				{
					// Only the first line is parsed, and one of 10 characters or fewer is skipped,
					// yet the record is still cached below.
					string responseLine = tr.ReadLine();
					if (responseLine != null)
					{
						if (responseLine.Length > 10)
						{
							Dictionary<string, Object> resultdata = deserializeToDictionary(responseLine);
							// A missing logo key is taken as a changed API: the first time, it
							// warns, hides the control and exits; once Main.updatewarning is set
							// it stays quiet.
							if (!Main.updatewarning && !resultdata.ContainsKey("logo"))
							{
								Main.updatewarning = true;
								MessageBox.Show("Twitch's services seem to have changed, update the program if you wish to continue.");
								this.Enabled = false;
								this.Visible = false;
								Application.Exit();
							}
							// A user without a profile picture has a null logo, and after the warning the
							// logo may be missing: then nothing is downloaded and profileimage stays null.
							if (resultdata.ContainsKey("logo") && resultdata["logo"] != null)
							{
								string imageurl = resultdata["logo"].ToString();
								if (pullprofileimagerequest != null)
									pullprofileimagerequest.Abort();
								pullprofileimagerequest = (HttpWebRequest)WebRequest.Create(imageurl);
								pullprofileimagerequest.Accept = Globals.credentials.items["twitchapiversion"];
								pullprofileimagerequest.Headers.Add(Globals.credentials.items["clientid"].Split(':').First(), Globals.credentials.items["clientid"].Split(':').Last());
								pullprofileimagerequest.Timeout = 20 * 1000;
								try
								{
									using (MemoryStream ms = new MemoryStream())
									{
										using (WebResponse response = pullprofileimagerequest.GetResponse())
											response.GetResponseStream().CopyTo(ms);
										// Keeping the bytes in the record lets the cache file
										// below hold the picture, so later SetData calls decode it
										// without a request.
										data.profileimage = ms.ToArray();
									}
									using (MemoryStream ms = new MemoryStream(data.profileimage))
									{
										profileimage = Image.FromStream(ms);
									}
								}
								catch (WebException)
								{

								}
								catch (ArgumentException)
								{
									// Image.FromStream throws ArgumentException for bytes that
									// aren't an image; those bytes were already stored in the
									// record and are cached below.
									MessageBox.Show("error obtaining profile picture for " + data.channelname);
								}
							}
						}
					}
					// Written in binary to the cache folder as channel name plus cache extension
					// even with no picture; when nothing was downloaded the record keeps null
					// bytes and the next SetData downloads again.
					ContentStream<TTVUserChannelData>.Write(data, Path.Combine(Helpers.TTVUserCachePath(), data.channelname + Helpers.TTVUserCacheFileExtension), true);
					Invalidate();
				}
			}
			catch (WebException)
			{
				
			}
			finally
			{
				// Nulling the fields keeps the finalizer and later restarts from aborting finished
				// requests.
				pullprofileimagerequest = null;
				pullprofilerequest = null;
			}
		}

		public void DrawQuestion()
		{
			using (Graphics g = CreateGraphics())
			{
				g.DrawImage(Globals.checking, new Rectangle(0, 0, 25, 25));
			}
		}

		public void PullChannel()
		{
			checking = true;
			// Refresh paints at once, so the checking icon shows before the thread starts.
			Refresh();
			// pull data here.
			if (pullchannelthread != null && pullchannelthread.IsAlive)
			{
				pullchannelthread.Abort();
				if (pullchannelrequest != null)
					pullchannelrequest.Abort();
			}
			pullchannelthread = new Thread(new ThreadStart(pullchanneloperation));
			pullchannelthread.Start();
		}
		void pullchanneloperation()
		{
			pullchannelrequest = (HttpWebRequest)WebRequest.Create(String.Format("{0}streams/{1}", Properties.Settings.Default.apiurl, data.channelname));
			pullchannelrequest.Accept = Globals.credentials.items["twitchapiversion"];
			pullchannelrequest.Headers.Add(Globals.credentials.items["clientid"].Split(':').First(), Globals.credentials.items["clientid"].Split(':').Last());
			pullchannelrequest.Timeout = 20 * 1000;
			try
			{
				using (TextReader tr = new StreamReader(pullchannelrequest.GetResponse().GetResponseStream()))
				{
					checking = false;
					string responseLine = tr.ReadLine();
					// Every square bracket on the line is removed, inside string values too, so a
					// value such as [1] becomes 1 before parsing.
					responseLine = responseLine?.Replace("[", ""); responseLine = responseLine?.Replace("]", "");
					if (responseLine != null)
					{
						if (responseLine.Length > 10)
						{
							Dictionary<string, Object> resultdata = deserializeToDictionary(responseLine);
							// Without a stream key it warns and exits even after an earlier
							// warning, and the return skips the notification check at the end.
							if (!resultdata.ContainsKey("stream"))
							{
								Main.updatewarning = true;
								MessageBox.Show("Twitch's services seem to have changed, update the program if you wish to continue.");
								this.Enabled = false;
								this.Visible = false;
								Application.Exit();
								return;
							}
							// A null stream means offline; this branch repeats the notification
							// check because its return skips the one at the end.
							if (resultdata.ContainsKey("stream") && resultdata["stream"] == null)
							{
								online = false;
								checking = false;
								viewers = "";
								title = "";
								screencapurl = "";
								lock (this)
									if (realtimepreview != null)
									{
										realtimepreview.Dispose();
										realtimepreview = null;
									}
								Invalidate();
								// E.g. live on the last poll and now null: online false differs
								// from lastonline true, so with shownotes on the beep plays and
								// this viewer joins Notification.data.
								if (!firstrun && // Important
								  Properties.Settings.Default.shownotes &&
									online != lastonline)
								{
									System.Media.SystemSounds.Beep.Play();
									Notification.data.Add(this);
									Notification.instance.Invalidate();
								}
								lastonline = online;
								firstrun = false;
								pullchannelrequest = null;
								return;
							}
							else
							{
								online = true;
								Dictionary<string, Object> streamdata = (Dictionary<string, Object>)resultdata["stream"];

								if (!Main.updatewarning && !streamdata.ContainsKey("viewers"))
								{
									Main.updatewarning = true;
									MessageBox.Show("Twitch's services seem to have changed, update the program if you wish to continue.");
									this.Enabled = false;
									this.Visible = false;
									Application.Exit();
									return;
								}
								// && binds before ||, so the nested status lookup runs whenever
								// the first pair is false, even after a warning.
								if (!Main.updatewarning && !streamdata.ContainsKey("channel") || !(streamdata["channel"] as Dictionary<string, object>).ContainsKey("status"))
								{
									Main.updatewarning = true;
									MessageBox.Show("Twitch's services seem to have changed, update the program if you wish to continue.");
									this.Enabled = false;
									this.Visible = false;
									Application.Exit();
									return;
								}
								if (!Main.updatewarning && !streamdata.ContainsKey("preview") || !(streamdata["preview"] as Dictionary<string, object>).ContainsKey(Properties.Settings.Default.quality))
								{
									Main.updatewarning = true;
									MessageBox.Show("Twitch's services seem to have changed, update the program if you wish to continue.");
									this.Enabled = false;
									this.Visible = false;
									Application.Exit();
									return;
								}

								viewers = streamdata["viewers"].ToString();
								title = ((Dictionary<string, Object>)streamdata["channel"])["status"].ToString();
								// The quality setting names which preview entry becomes
								// screencapurl.
								screencapurl = ((Dictionary<string, Object>)streamdata["preview"])[Properties.Settings.Default.quality].ToString();
								// Fetched only when none is held, so one image lasts the whole
								// online period until going offline disposes it; a failed fetch
								// leaves it null for the next poll to retry.
								if (realtimepreview == null)
								{
									HttpWebRequest request = (HttpWebRequest)WebRequest.Create(screencapurl);
									request.Accept = Globals.credentials.items["twitchapiversion"];
									request.Headers.Add(Globals.credentials.items["clientid"].Split(':').First(), Globals.credentials.items["clientid"].Split(':').Last());
									request.Timeout = 20 * 1000;
									try
									{
										using (WebResponse response = request.GetResponse())
											realtimepreview = Image.FromStream(response.GetResponseStream());
									}
									catch (WebException)
									{
									}
									finally
									{
										request = null;
									}
								}
							}
						}
						else // offline
						{
							// A body of 10 characters or fewer counts as offline; the redraw and
							// notification check follow the try block.
							online = false;
							checking = false;
							viewers = "";
							title = "";
							screencapurl = "";
							lock (this)
								if (realtimepreview != null)
								{
									realtimepreview.Dispose();
									realtimepreview = null;
								}
						}
					}
				}
			}
			catch (WebException)
			{
				// A failed poll keeps the last status and ends the check.
				checking = false;
			}
			finally
			{
				pullchannelrequest = null;
			}
			// Check to see if we need to redraw.
			Invalidate();
			// E.g. a channel already live at startup gives online true and lastonline false, but
			// firstrun suppresses the beep and lastonline becomes true.
			if (!firstrun && // Important
				Properties.Settings.Default.shownotes &&
				  online != lastonline)
			{
				System.Media.SystemSounds.Beep.Play();
				Notification.data.Add(this);
				Notification.instance.Invalidate();
			}
			lastonline = online;
			firstrun = false;
		}

		/// <summary>
		/// Newtonsoft leaves nested objects as JObject; each is re-serialised and parsed
		/// recursively into a Dictionary so callers can cast values like stream and channel, while
		/// arrays, scalars and nulls are copied as they are.
		/// </summary>
		Dictionary<String, Object> deserializeToDictionary(string jo)
		{
			var values = JsonConvert.DeserializeObject<Dictionary<String, Object>>(jo);
			Dictionary<String, Object> d = new Dictionary<string, object>();
			foreach (var d2 in values)
			{
				if (d2.Value != null && d2.Value.ToString() != "" &&
					d2.Value.GetType().FullName.Contains("Newtonsoft.Json.Linq.JObject"))
				{
					d.Add(d2.Key, deserializeToDictionary(d2.Value.ToString()));
				}
				else
				{
					d.Add(d2.Key, d2.Value);
				}
			}
			return d;
		}

		private void ChannelViewer_MouseHover(object sender, EventArgs e)
		{
			// MouseHover fires only after the pointer rests, so the hovered layout appears after a
			// short delay.
			hovering = true;
			Invalidate();
		}

		private void ChannelViewer_Leave(object sender, EventArgs e)
		{
			hovering = false;
			Invalidate();
		}
	}
}
