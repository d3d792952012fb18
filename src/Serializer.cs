using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WindowHider
{
	public class Serializer
	{
		public static void Serialize(object obj, string fileName)
		{
			using(FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				new BinaryFormatter().Serialize(stream, obj);
			}
		}

		// Throws when the file is missing or holds no serialized object.
		public static object Deserialize(string fileName)
		{
			using(FileStream stream = new FileStream(fileName, FileMode.Open))
			{
				return new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
