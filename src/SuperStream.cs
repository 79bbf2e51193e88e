using System.IO;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// A SubStream that reads big-endian Macintosh values at its position, moving it on
	/// </summary>
	internal class SuperStream : SubStream
	{
		public SuperStream(Stream inStream, int inOffset, int inLength) : base(inStream, inOffset, inLength)
		{
		}


		public byte GetBYTE()
		{
			return GetBytes(1)[0];
		}

		public ushort GetMacWORD()
		{
			byte[] bytes = GetBytes(2);
			return (ushort) ((bytes[0] << 8) | bytes[1]);
		}

		public int GetMacLONG()
		{
			return (int) GetMacDWORD();
		}

		public uint GetMacDWORD()
		{
			return BytesToOSType(GetBytes(4));
		}

		public uint GetOSType()
		{
			return GetMacDWORD();
		}


		/// <summary>
		/// Four characters, the first in the high byte.
		/// </summary>
		public static uint StringToOSType(string inString)
		{
			byte[] bytes = new byte[4];
			for (int i = 0; i < 4; i++) bytes[i] = (byte) inString[i];
			return BytesToOSType(bytes);
		}

		public static string OSTypeToString(uint inType)
		{
			byte[] bytes = OSTypeToBytes(inType);
			char[] chars = new char[4];
			for (int i = 0; i < 4; i++) chars[i] = (char) bytes[i];
			return new string(chars);
		}

		/// <summary>
		/// Four bytes, the high byte first.
		/// </summary>
		public static byte[] OSTypeToBytes(uint inType)
		{
			return new byte[] { (byte) (inType >> 24), (byte) (inType >> 16), (byte) (inType >> 8), (byte) inType };
		}


		private static uint BytesToOSType(byte[] inBytes)
		{
			return ((uint) inBytes[0] << 24) | ((uint) inBytes[1] << 16) | ((uint) inBytes[2] << 8) | inBytes[3];
		}

		/// <summary>
		/// Bytes that are not in the stream read as 0.
		/// </summary>
		private byte[] GetBytes(int inCount)
		{
			byte[] bytes = new byte[inCount];
			int done = 0;
			int read = 1;
			while ((done < inCount) && (read > 0)) {
				read = Read(bytes, done, inCount - done);
				done += read;
			}
			return bytes;
		}
	}
}
