// Stand-in for Twitch's "kraken" API, which no machine here reaches: a small HTTP server on
// 127.0.0.1 that answers the calls the program makes, from a channels file read on every request.
// Usage: TwitchApi.exe PORT CHANNELS.json, the file mapping a name to { live, title, viewers }.
namespace TwitchApi
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Net;
	using System.Text;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	public static class Program
	{
		public static void Main(string[] args)
		{
			string address = "http://127.0.0.1:" + args[0] + "/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(address);
			listener.Start();
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer(context.Request.Url.AbsolutePath.Trim('/').Split('/'), context.Response, address, args[1]);
				}
				catch (Exception)
				{
					// An unknown channel or path.
					context.Response.StatusCode = 404;
				}
				context.Response.Close();
			}
		}

		/// <summary>
		/// kraken/users/NAME, kraken/streams/NAME, and the pictures logo/NAME/WxH.png and preview/NAME/WxH.png.
		/// </summary>
		static void Answer(string[] path, HttpListenerResponse response, string address, string channelsfile)
		{
			string name = path[0] == "kraken" ? path[2] : path[1];
			JObject channel = (JObject)JObject.Parse(File.ReadAllText(channelsfile))[name];
			string preview = address + "preview/" + name + "/";
			byte[] body;
			if (channel == null || path.Length != 3)
				throw new KeyNotFoundException(name);
			else if (path[1] == "users")
				body = Json(new JObject { ["name"] = name, ["display_name"] = name, ["logo"] = address + "logo/" + name + "/300x300.png" });
			else if (path[1] == "streams")
				body = Json(new JObject
				{
					["stream"] = !(bool)channel["live"] ? null : new JObject
					{
						["viewers"] = channel["viewers"],
						["channel"] = new JObject { ["status"] = channel["title"], ["name"] = name },
						["preview"] = new JObject { ["small"] = preview + "80x45.png", ["medium"] = preview + "320x180.png", ["large"] = preview + "640x360.png", ["template"] = preview + "{width}x{height}.png" },
					}
				});
			else
			{
				// The channel's name (logo) or title (preview) on a colour of its own, at the size the address names.
				string[] size = path[2].Replace(".png", "").Split('x');
				using (Bitmap picture = new Bitmap(int.Parse(size[0]), int.Parse(size[1])))
				using (Graphics g = Graphics.FromImage(picture))
				using (MemoryStream png = new MemoryStream())
				{
					int hash = name.GetHashCode();
					g.Clear(Color.FromArgb(hash & 0x7F, (hash >> 8) & 0x7F, (hash >> 16) & 0x7F));
					g.DrawString(path[0] == "logo" ? name : (string)channel["title"], SystemFonts.DefaultFont, Brushes.White, new RectangleF(0, 0, picture.Width, picture.Height), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
					picture.Save(png, ImageFormat.Png);
					body = png.ToArray();
				}
			}
			response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>
		/// JSON on one line: the program reads only the first line of an answer.
		/// </summary>
		static byte[] Json(JObject answer)
		{
			return Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
		}
	}
}
