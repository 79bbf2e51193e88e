using System.Text;
using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class MacBinaryTests
	{
		[Fact]
		public void SplitsForksAndReadsFinderInfo()
		{
			byte[] data = Encoding.ASCII.GetBytes("the data fork");
			// Each tuple is a resource's type, ID and text.
			byte[] rez = TestFiles.RezFork(("STR ", 128, "a string"));
			MacBinary mac = TestFiles.Decode(TestFiles.MacBinary("TEXT", "ttxt", 0x41, 0x02, data, rez), "application/x-macbinary");

			Assert.True(mac.IsOK());
			Assert.Equal(data, TestFiles.ReadAll(mac.DataStream));
			Assert.Equal(rez, TestFiles.ReadAll(mac.RezStream));
			Assert.Equal("TEXT", SuperStream.OSTypeToString(mac.MacType));
			Assert.Equal("ttxt", SuperStream.OSTypeToString(mac.MacCreator));
			Assert.Equal(0x41, mac.Attr1);
			Assert.Equal(0x02, mac.Attr2);
			Assert.Equal("TXT", mac.GetFileXt());
		}

		[Fact]
		public void RefusesOtherMIMETypeShortStreamAndBadLengthsWithoutThrowing()
		{
			byte[] file = TestFiles.MacBinary("TEXT", "ttxt", 0, 0, new byte[10], TestFiles.RezFork(("STR ", 128, "a string")));

			Assert.False(TestFiles.Decode(file, "text/plain").IsOK());
			// 100 bytes is shorter than the 128-byte MacBinary header.
			Assert.False(TestFiles.Decode(new byte[100], "application/x-macbinary").IsOK());

			// a resource fork that isn't one is not handed on
			MacBinary plain = TestFiles.Decode(TestFiles.MacBinary("TEXT", "ttxt", 0, 0, new byte[10], Encoding.ASCII.GetBytes("not a resource fork")), "");
			Assert.False(plain.IsOK());
			Assert.Equal(0, plain.RezStream.Length);

			// a resource fork longer than the file, then a negative data fork length
			file[87] = 0x7F;
			Assert.False(TestFiles.Decode(file, "application/x-macbinary").IsOK());
			// Byte 83 is the top byte of the data fork length; 0xFF makes it negative.
			file[83] = 0xFF;
			MacBinary mac = TestFiles.Decode(file, "application/x-macbinary");
			Assert.False(mac.IsOK());
			// Refused files still give an empty data stream and a non-null resource stream.
			Assert.Equal(0, mac.DataStream.Length);
			Assert.NotNull(mac.RezStream);
		}
	}
}
