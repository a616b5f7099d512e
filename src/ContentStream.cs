/*
 * Writes and reads an object of type T to a file through SharpSerializer, binary or XML by the
 * flag; Read yields null if the result isn't a T.
 */
using System;
using Polenter.Serialization;

namespace twitchtv_channel_watcher
{
	public static class ContentStream<T> where T : class
	{
		public static void Write(T obj, string filepath, bool binary)
		{
			SharpSerializer s = new SharpSerializer(binary);
			s.Serialize(obj, filepath);
		}
		public static T Read(string filepath, bool binary)
		{
			try
			{
				SharpSerializer s = new SharpSerializer(binary);
				return s.Deserialize(filepath) as T;
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
