using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class RezForkTests
	{
		private byte[] mRez = TestFiles.RezFork(("STR ", 128, "first string"), ("STR ", 129, "second"), ("icns", 1, "ICONDATA"));


		[Fact]
		public void FindsEachResourceByTypeAndID()
		{
			MacBinary mac = TestFiles.Decode(TestFiles.MacBinary("TEXT", "ttxt", 0, 0, new byte[10], mRez), "application/x-macbinary");
			RezFork rez = new RezFork();
			rez.SetData((SuperStream) mac.RezStream);

			Assert.True(rez.IsOK());
			// The data starts at 256, and each resource has a 4-byte length before it: 256+4+12 =
			// 272, so the second starts at 276, then 276+6+4 = 286.
			AssertRez(rez, "STR ", 129, 276, 6);
			AssertRez(rez, "icns", 1, 286, 8);
			AssertRez(rez, "STR ", 130, 0, 0);
			AssertRez(rez, "PICT", 128, 0, 0);
		}

		[Fact]
		public void RefusesOverlappingBlocksAndAMapShortOfTheEnd()
		{
			// the data length reaching into the map, then the map length one short
			mRez[11]++;
			Assert.False(Check(mRez));
			// This restores the data length, so only the map length is off.
			mRez[11]--;
			mRez[15]--;
			Assert.False(Check(mRez));
		}


		private static void AssertRez(RezFork inRez, string inType, ushort inID, int inData, int inLen)
		{
			inRez.GetRezByID(SuperStream.StringToOSType(inType), inID, out int data, out int len);
			Assert.Equal((inData, inLen), (data, len));
		}

		private static bool Check(byte[] inFork)
		{
			RezFork rez = new RezFork();
			rez.SetData(new SuperStream(new System.IO.MemoryStream(inFork), 0, inFork.Length));
			return rez.IsOK();
		}
	}
}
