using System;
using System.IO;
using System.Text;
using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class MacFileTests : IDisposable
	{
		private byte[] mData = Encoding.ASCII.GetBytes("the data fork");
		private byte[] mRez = TestFiles.RezFork(("STR ", 128, "a string"));
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own folder.
		/// </summary>
		private string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public MacFileTests()
		{
			Directory.CreateDirectory(mFolder);
		}

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}


		[Fact]
		public void SavesResourceForkAndFinderInfoBesideTheData()
		{
			string path = Path.Combine(mFolder, "test.txt");
			new MacFile(TestFiles.Decode(TestFiles.MacBinary("TEXT", "ttxt", 0x43, 0x07, mData, mRez), "")).Save(path);

			Assert.Equal(mData, File.ReadAllBytes(path));
			// The forks go into NTFS alternate data streams named after the file.
			Assert.Equal(mRez, File.ReadAllBytes(path + ":AFP_Resource"));
			byte[] info = File.ReadAllBytes(path + ":AFP_AfpInfo");
			Assert.Equal(60, info.Length);
			Assert.Equal("TEXTttxt", Encoding.ASCII.GetString(info, 16, 8));
			// Only some flag bits are kept: 0x43 is saved as 0x40 and 0x07 as 0x04.
			Assert.Equal(0x40, info[24]);
			Assert.Equal(0x04, info[25]);
		}

		[Fact]
		public void SavesDataAloneAndOverwritesOnlyWhenAsked()
		{
			string path = Path.Combine(mFolder, "test.txt");
			MacFile file = new MacFile(TestFiles.Decode(TestFiles.MacBinary("TEXT", "ttxt", 0, 0, mData, mRez), ""));
			file.SetStreams(false);
			file.Save(path);

			Assert.Equal(mData, File.ReadAllBytes(path));
			Assert.False(File.Exists(path + ":AFP_Resource"));
			Assert.False(File.Exists(path + ":AFP_AfpInfo"));
			// With overwrite off, an existing file makes Save throw.
			Assert.Throws<IOException>(() => file.Save(path));
			file.SetOverwrite(true);
			file.Save(path);
		}
	}
}
