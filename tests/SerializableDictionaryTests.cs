/*
 * Checks that SerializableDictionary survives a round trip through XmlSerializer, written to a
 * string and read back with its count and each key's value.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace Common.Tests
{
	public class SerializableDictionaryTests
	{
		private static SerializableDictionary<string,int> RoundTrip(SerializableDictionary<string,int> dictionary)
		{
			XmlSerializer serializer=new XmlSerializer(typeof(SerializableDictionary<string,int>));
			StringWriter writer=new StringWriter();
			serializer.Serialize(writer,dictionary);
			// Reading from the written text rather than the object means only what the XML holds
			// comes back.
			return (SerializableDictionary<string,int>)serializer.Deserialize(new StringReader(writer.ToString()));
		}

		[Fact]
		public void XmlSerializer_WritesAndReadsItems()
		{
			SerializableDictionary<string,int> dictionary=new SerializableDictionary<string,int>();
			dictionary.Add("bench",3);
			dictionary.Add("meter",17);
			SerializableDictionary<string,int> read=RoundTrip(dictionary);
			Assert.Equal(2,read.Count);
			Assert.Equal(3,read["bench"]);
			Assert.Equal(17,read["meter"]);

			// An empty dictionary reads back empty rather than failing on a missing item list.
			Assert.Empty(RoundTrip(new SerializableDictionary<string,int>()));
		}
	}
}
