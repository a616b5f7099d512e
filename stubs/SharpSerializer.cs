// Stand-in for SharpSerializer (namespace Polenter.Serialization), which no package registry here
// serves. It has only the members that ContentStream calls and hands the work on to .NET's
// NetDataContractSerializer, which keeps the object's type, in a binary or an XML form.
namespace Polenter.Serialization
{
	using System.IO;
	using System.Runtime.Serialization;
	using System.Xml;

	public class SharpSerializer
	{
		private bool binary;

		public SharpSerializer(bool binary)
		{
			this.binary = binary;
		}

		public void Serialize(object obj, string filepath)
		{
			using (FileStream fs = File.Create(filepath))
			using (XmlDictionaryWriter w = binary ? XmlDictionaryWriter.CreateBinaryWriter(fs) : XmlDictionaryWriter.CreateTextWriter(fs))
			{
				new NetDataContractSerializer().WriteObject(w, obj);
			}
		}

		public object Deserialize(string filepath)
		{
			using (FileStream fs = File.OpenRead(filepath))
			using (XmlDictionaryReader r = binary ? XmlDictionaryReader.CreateBinaryReader(fs, XmlDictionaryReaderQuotas.Max) : XmlDictionaryReader.CreateTextReader(fs, XmlDictionaryReaderQuotas.Max))
			{
				return new NetDataContractSerializer().ReadObject(r);
			}
		}
	}
}
