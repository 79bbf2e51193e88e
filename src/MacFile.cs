using System;
using System.IO;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// A class that manages saving a MacBinary file to an NTFS filesystem
	/// NOTE: this class could be extended to be filesystem agnostic, but
	/// it is presently only tested on NTFS
	/// </summary>
	internal class MacFile
	{
		private MacBinary mMacBinary;
		private bool mUseStreams;
		private bool mOverwrite;
		

		// there is no special meaning for data in this class (i.e. it's just
		// a helper class that has all the correct named fields), but it may
		// be useful for tieing into higher level functionality

		public class AfpInfo
		{
			// by default it sets up your standard 60-byte AFP info file
			public AfpInfo()
			{
				size = 60;
				data = new byte[size];

				// The default 60-byte AFP_AfpInfo record has an "AFP" signature, byte 6 set to 1
				// and byte 15 set to 128. Type, creator and Finder flags are filled in later by
				// SetData.
				data[0] = (byte) 'A';
				data[1] = (byte) 'F';
				data[2] = (byte) 'P';
				data[3] = data[4] = data[5] = data[7] = 0;
				data[6]  = 1;
				data[8]  = data[9] = data[10] = data[11] = 0;
				data[12] = data[13] = data[14] = data[15] = 0;
				data[15] = 128;
			}


			public void SetData(byte[] inData)
			{
				// Input longer than 60 bytes is truncated. Shorter input leaves the remaining
				// default bytes unchanged.
				int len = inData.Length > size ? size : inData.Length;
				Array.Copy(inData, 0, data, 0, len);
			}


			public void SetData(uint inType, uint inCreator, byte inAttr1, byte inAttr2)
			{
				// make sure that inverted and locked flags are clear
				byte[] bytes;

				bytes = SuperStream.OSTypeToBytes(inType);
				for (int i = 0; i < 4; i++) data[16+i] = bytes[i];

				bytes = SuperStream.OSTypeToBytes(inCreator);
				for (int i = 0; i < 4; i++) data[20+i] = bytes[i];

				// Masking with 0xFC clears the two lowest bits of each Finder attribute byte.
				data[24] = (byte) (inAttr1 & 0xFC);
				data[25] = (byte) (inAttr2 & 0xFC); 
			}


			public int  size;  // should always be 60
			public byte[] data;  // 60 bytes of AFPInfo data
		}



		public MacFile(MacBinary inMacBinary)
		{
			mMacBinary = inMacBinary;
			mUseStreams = true;   // default to saving resources|info
			mOverwrite = false;  // default to not saving over a file

		}


		public void SetStreams(bool inUseStreams)
		{
			mUseStreams = inUseStreams;
		}

		
		public void SetOverwrite(bool inOverwrite)
		{
			mOverwrite = inOverwrite;
		}


		/// <summary>
		/// If the data fork write fails, the exception propagates and nothing is deleted. If a
		/// stream write fails, the data file just written is deleted before rethrowing, so no
		/// half-saved file remains.
		/// </summary>
		public void Save(string inPath)
		{
			// ok if this throws, we'll encapsulate

			SaveData(inPath);

			try {
				if (mUseStreams) SaveStreams(inPath);
			} catch (Exception x) {
				File.Delete(inPath);
				// "throw x" resets the stack trace to this point.
				throw x;
			}
		}


		// writes the data fork to the given path
		protected void SaveData(string inPath)
		{
			FileUtils.WriteDataToFile(inPath, mOverwrite, mMacBinary.DataStream);
		}

		/*
		 * SAVE RESOURCE FILES
		 */

		// Saves the resource fork (when one is present) and the afp info
		// as alternate streams of the saved file

		// only enabled for NTFS volumes

		protected void SaveStreams(string inPath) 
		{
			// mac resource file
			string rezPath = inPath + ":AFP_Resource";

			// mac info file
			string afpPath = inPath + ":AFP_AfpInfo";
			AfpInfo afpInfo = new AfpInfo();

			// if rez fork cannot be found, then ignore the streams option
			Stream rez = mMacBinary.RezStream;
			// An empty RezStream means no resource fork was located, so no AFP_Resource stream is
			// written.
			if (rez.Length > 0) {
				FileUtils.WriteDataToFile(rezPath, mOverwrite, rez);
			}

			// use existing bytes if present
			try {
				// An existing info stream is read first, so bytes beyond the Finder fields are
				// kept. Any read failure falls back to the defaults.
				afpInfo.SetData(FileUtils.ReadDataFromFile(afpPath));
			} catch {
				// use default bytes if not present
			}

			// always ovewrite the macbin finder info
			afpInfo.SetData(
				mMacBinary.MacType,
				mMacBinary.MacCreator,
				mMacBinary.Attr1,
				mMacBinary.Attr2);

			// The info stream is always written, even when no resource fork exists, and it follows
			// the same overwrite setting as the data file.
			FileUtils.WriteDataToFile(afpPath, mOverwrite, afpInfo.data, 0, afpInfo.size);
		}
	}
}
