using System.IO;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// A class for handling a MacBinary encoded SuperStream
	/// </summary>
	internal class MacBinary
	{
		private SuperStream mStream;
		private SuperStream mDataStream;
		private SuperStream mRezStream;
		private string      mMIMEType;				// in lowercase

		private int    mDataFork;
		private int    mRezFork;
		private int    mDataLen;
		private int    mRezLen;
		private int    mPadding;
		private byte   mAttr1;
		private byte   mAttr2;
		private uint   mMacType;
		private uint   mMacCreator;


		public MacBinary()
		{
			mStream = mDataStream = mRezStream = null;
			mMIMEType = null;
			mDataFork = mRezFork = mDataLen = mRezLen = -1;
			mAttr1 = mAttr2 = 0;
			mMacType = mMacCreator = 0;
		}


		public void SetData(SuperStream inStream, string inMIMEType)
		{
			mStream = inStream;
			mDataStream = mRezStream = null;
			mMIMEType = inMIMEType;

			// Anything shorter than the 128-byte header leaves every offset and length at -1,
			// which IsOK and the stream getters treat as invalid.
			if (mStream.Length >= 128) {
				mDataFork = 128;
				mRezFork  = -1;

				// get data and resource fork lenghts
				mStream.Position = 83;
				mDataLen = mStream.GetMacLONG();
				mStream.Position = 87;
				mRezLen  = mStream.GetMacLONG();
				
				// calc optional padding
				mPadding = (mDataLen % 128) != 0 ? 128 - (mDataLen % 128) : 0;

				// get finder info
				mStream.Position = 73;
				mAttr1 = mStream.GetBYTE();
				mStream.Position = 101;
				mAttr2 = mStream.GetBYTE();
				mStream.Position = 65;
				mMacType    = mStream.GetOSType();
				mStream.Position = 69;
				mMacCreator = mStream.GetOSType();

			} else {
				mDataFork = mRezFork = mDataLen = mRezLen = mPadding = -1;
				mAttr1 = mAttr2 = 0;
				mMacType = mMacCreator = 0;
			}
		}


		public bool IsOK()
		{
			// if your a macbin stream, you MUST have a macbin mime type
			if (mMIMEType != "application/x-macbinary" && mMIMEType != "" && mMIMEType != null) return false;

			// better be non-null
			if (mStream == null) return false;

			// better be of a reasonable length
			if (Length < 128)  return false; // needs at least the 128 byte macbin header

			// better be positive
			if (mDataLen < 0)  return false;
			if (mRezLen < 0)   return false;

			// data fork must fit in stream
			if ((mDataFork + mDataLen) > Length) return false;

			// rez fork must exist
			int rezFork = GetRezFork();
			// FindRezFork returns 0 when no candidate location validates, so 0 means the resource
			// fork was not found.
			if (rezFork == 0) return false;

			// rez fork must fit in stream
			if ((rezFork + mRezLen) > Length) return false;


			// all seems in order
			return true;
		}



		public Stream DataStream
		{
			get { 
				if (mDataStream == null) mDataStream = GetDataStream();
				return mDataStream;
			}
		}

		
		public Stream RezStream
		{
			get { 
				if (mRezStream == null) mRezStream = GetRezStream();
				return mRezStream;
			}
		}

		
		public string GetFileXt()
		{
			return MacFileType.InferFileType(mMacType, mMacCreator);
		}

		public int Length
		{
			get { return (int) mStream.Length; }
		}

		public uint MacType
		{
			get { return mMacType; }
		}

		public uint MacCreator
		{
			get { return mMacCreator; }
		}

		public byte Attr1
		{
			get { return mAttr1; }
		}

		public byte Attr2
		{
			get { return mAttr2; }
		}


		/// <summary>
		/// Result is cached. Because mRezFork starts at -1, the search runs only once per SetData.
		/// </summary>
		public int GetRezFork()
		{
			if (mRezFork < 0) mRezFork = FindRezFork();
			return mRezFork;
		}


		//
		// For the following two functions, we set the ranges
		// to valid values, even if they are invalid, so that
		// this function can NEVER throw an exception for an
		// invalid data stream
		//

		// DataStream is a substream beginning immediately after the 128 byte macbinary header
		private SuperStream GetDataStream() 
		{
			int offset = mDataFork; 
			int length = mDataLen; 
			
			// valid offset & length bounds
			if ((offset < 0) || (length < 0)) offset = length = 0;

			// Negative header values collapse to an empty substream instead of throwing.
			return new SuperStream(mStream, offset, length);
		}

		
		// RezStream is a substream beginning at the resource fork
		private SuperStream GetRezStream() 
		{ 
			int offset = GetRezFork(); 
			int length = mRezLen;

			// valid offset & length bounds; offset 0 means the rez fork wasn't found
			if ((offset <= 0) || (length < 0)) offset = length = 0;

			return new SuperStream(mStream, offset, length);
		}

		
		// search the file for the resource fork
		// NOTE: there is an art to deciding where the rez fork is, so I have made every
		// attempt to encompass the greatest variance of resource fork locations.

		private int FindRezFork()
		{
			// Candidates are checked by parsing a resource header at each offset with
			// RezFork.IsOK. The first location that validates is accepted.
			RezFork rez = new RezFork();
			int rezpos;
			int indent;

			int len;

			// start by examining alignment offsets:
			// 1. check just after the data fork, with padding added
			// 2. check just after the data fork, with no padding, then step forward

			// test data at a padded location just after the end of the data stream
			rezpos = mDataFork + mDataLen + mPadding;
			rez.SetData(new SuperStream(mStream, rezpos, mRezLen));
			if (rez.IsOK()) return rezpos;

			// test data at an unpadded location just after the end of the data stream
			rezpos = mDataFork + mDataLen;
			// The scan covers up to padding + 128 bytes past the unpadded end of the data fork,
			// clamped to the bytes that remain after the header and data fork.
			len = mPadding + 128;
			if (len > Length - 128 - mDataLen) len = Length - 128 - mDataLen;

			for (indent = 1; indent <= len; indent++) {
				rez.SetData(new SuperStream(mStream, rezpos, mRezLen));
				if (rez.IsOK()) return rezpos;
				rezpos++;
			}

			return 0; // (rez fork hasn't been found)
		}
			
	}
}
