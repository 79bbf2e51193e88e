using System.IO;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// Writes and reads whole files
	/// </summary>
	internal class FileUtils
	{
		/// <summary>
		/// Writes the whole stream, from its start. Throws an IOException when the file
		/// exists and inOverwrite is false.
		/// </summary>
		public static void WriteDataToFile(string inPath, bool inOverwrite, Stream inData)
		{
			inData.Position = 0;
			using (FileStream file = OpenFile(inPath, inOverwrite)) {
				inData.CopyTo(file);
			}
		}

		public static void WriteDataToFile(string inPath, bool inOverwrite, byte[] inData, int inOffset, int inCount)
		{
			using (FileStream file = OpenFile(inPath, inOverwrite)) {
				file.Write(inData, inOffset, inCount);
			}
		}

		public static byte[] ReadDataFromFile(string inPath)
		{
			return File.ReadAllBytes(inPath);
		}


		private static FileStream OpenFile(string inPath, bool inOverwrite)
		{
			return new FileStream(inPath, inOverwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
		}
	}
}
