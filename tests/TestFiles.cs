using System.IO;
using System.Linq;
using System.Text;
using WebSupergoo.ABCUpload6;

namespace Backend.Tests
{
	/// <summary>
	/// Builds MacBinary II files and resource forks to their published layouts
	/// </summary>
	internal static class TestFiles
	{
		/// <summary>
		/// A 128-byte header, then the data fork and the resource fork, each padded to a
		/// multiple of 128.
		/// </summary>
		public static byte[] MacBinary(string inType, string inCreator, byte inAttr1, byte inAttr2, byte[] inData, byte[] inRez)
		{
			MemoryStream file = new MemoryStream();
			byte[] header = new byte[128];
			header[1] = 4;
			Encoding.ASCII.GetBytes("test").CopyTo(header, 2);
			Encoding.ASCII.GetBytes(inType + inCreator).CopyTo(header, 65);
			header[73] = inAttr1;
			SuperStream.OSTypeToBytes((uint) inData.Length).CopyTo(header, 83);
			SuperStream.OSTypeToBytes((uint) inRez.Length).CopyTo(header, 87);
			header[101] = inAttr2;
			file.Write(header, 0, 128);
			file.Write(inData, 0, inData.Length);
			file.SetLength((file.Length + 127) / 128 * 128);
			file.Position = file.Length;
			file.Write(inRez, 0, inRez.Length);
			file.SetLength((file.Length + 127) / 128 * 128);
			return file.ToArray();
		}

		/// <summary>
		/// A 16-byte header, the resource data block at 256 (each resource's length, then its
		/// bytes), then the map: 28 bytes, the type list and the reference lists.
		/// </summary>
		public static byte[] RezFork(params (string Type, ushort ID, string Data)[] inResources)
		{
			MemoryStream data = new MemoryStream();
			MemoryStream map = new MemoryStream();
			string[] types = inResources.Select(r => r.Type).Distinct().ToArray();
			int mapLength = 30 + 8 * types.Length + 12 * inResources.Length;

			map.Write(new byte[24], 0, 24);
			Put(map, 28, 2);
			Put(map, mapLength, 2);
			Put(map, types.Length - 1, 2);
			int refList = 2 + 8 * types.Length;
			foreach (string type in types) {
				int count = inResources.Count(r => r.Type == type);
				Put(map, (int) SuperStream.StringToOSType(type), 4);
				Put(map, count - 1, 2);
				Put(map, refList, 2);
				refList += 12 * count;
			}
			foreach (string type in types) {
				foreach (var resource in inResources.Where(r => r.Type == type)) {
					byte[] bytes = Encoding.ASCII.GetBytes(resource.Data);
					Put(map, resource.ID, 2);
					Put(map, 0xFFFF, 2);
					Put(map, (int) data.Length, 4);
					Put(map, 0, 4);
					Put(data, bytes.Length, 4);
					data.Write(bytes, 0, bytes.Length);
				}
			}

			MemoryStream fork = new MemoryStream();
			Put(fork, 256, 4);
			Put(fork, 256 + (int) data.Length, 4);
			Put(fork, (int) data.Length, 4);
			Put(fork, mapLength, 4);
			fork.SetLength(256);
			fork.Position = 256;
			data.WriteTo(fork);
			map.WriteTo(fork);
			return fork.ToArray();
		}

		public static MacBinary Decode(byte[] inFile, string inMIMEType)
		{
			MacBinary mac = new MacBinary();
			mac.SetData(new SuperStream(new MemoryStream(inFile), 0, inFile.Length), inMIMEType);
			return mac;
		}

		public static byte[] ReadAll(Stream inStream)
		{
			MemoryStream copy = new MemoryStream();
			inStream.CopyTo(copy);
			return copy.ToArray();
		}


		private static void Put(MemoryStream inStream, int inValue, int inSize)
		{
			byte[] bytes = SuperStream.OSTypeToBytes((uint) inValue);
			inStream.Write(bytes, 4 - inSize, inSize);
		}
	}
}
