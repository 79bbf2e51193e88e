namespace WebSupergoo.ABCUpload6
{
    /// <summary>
    /// A utility class for validating the format of OS9 resource forks.
    /// </summary>
    /// 
	/// <remarks>
    /// This is not nearly as robust a implementation of the apple
    /// spec for resource forks as it could be. Handling every
    /// variation of mac resources and how it may be presented to
    /// us by the client is very messy.
    ///
    /// This class is used sparingly by the core MacBinary parser.
    /// </remarks>
    ///
	internal class RezFork
    {
        private SuperStream   mStream;
        private ResHeader     mHeader;
        private ResMap        mMap;
        private ResType       mRTL;
        private ResRef        mRFL;
        private ResData       mData;

	
        public RezFork()
        {
            mStream = null;
            mHeader = new ResHeader();
            mMap    = new ResMap();
            mRTL    = new ResType();
            mRFL    = new ResRef();
            mData   = new ResData();
        }
		
		// read the header and make sure it is valid
        public void SetData(SuperStream inStream)
        {
            mStream = inStream;
            mHeader.SetData(inStream, 0);
        }

		// verify that all resource fork data is in bounds
        public bool IsOK()
        {
            // stream must be large enough to contain the resource header
            if (mStream.Length < mHeader.size) return false;

            // all rez offsets must be positive, and not overlap resource header
            if (mHeader.resdata_offset < mHeader.size) return false;
            if (mHeader.resmap_offset  < mHeader.size) return false;

            // rez lengths must be positive
            if (mHeader.resdata_length < 0) return false;
            if (mHeader.resmap_length  < 0) return false;

            // resource data block must either be before map block with map at end of file
            // or after map block with data block at end of file
            if (mHeader.resdata_offset > mHeader.resmap_offset)
            {
                if ((mHeader.resmap_offset + mHeader.resmap_length) > mHeader.resdata_offset) return false;
                if ((mHeader.resdata_offset + mHeader.resdata_length) != mStream.Length) return false;
            }
            else 
            {
                if ((mHeader.resdata_offset + mHeader.resdata_length) > mHeader.resmap_offset) return false;
                if ((mHeader.resmap_offset + mHeader.resmap_length) != mStream.Length) return false;
            }

            
            // all seems to be in order
            return true;
        }


        // find a resource by type|id, and return the offset and length
        // of the found resource (size prefix is skipped)
        public void GetRezByID(uint inType, ushort inID, 
			out int outData, out int outLen)
        {
            // The bounds checks below compare end offsets against the length.
            int streamEnd = (int) mStream.Length;

            int  typeCount, refCount = 0;
            int  typeIter, refIter;
            outData = outLen = 0;

            // read map data at intial resource map offset
            mMap.SetData(mStream, mHeader.resmap_offset);

            // verify header with stream size
            if ((mMap.offset + mHeader.resmap_length) > streamEnd) return;

            // init our resource type iterator
            mRTL.SetData(mStream, mMap.offset + mMap.resourcetypelist_offset + 2);
            if (mRTL.offset > streamEnd) return;

            // get the resource type count and verify it
            typeCount = mMap.numtypes_zbased + 1;
            if ((mRTL.offset + (mRTL.size * typeCount)) > streamEnd) return;

            // search for the desired resource type
            mRFL.offset = 0;
            for (typeIter = 0; typeIter < typeCount; typeIter++)
            {
                if (mRTL.restype == inType)
                {
                    // found target type, init our res ref iterator
                    mRFL.SetData(mStream, mMap.offset + mMap.resourcetypelist_offset + mRTL.referencelist_offset);
                    refCount = mRTL.numres_zbased + 1;
                    break;
                }

                // continue search at next type entry
                mRTL.SetData(mStream, mRTL.offset + mRTL.size);
            }

            // if we never found the desired type igore the after loop
            if (mRFL.offset == 0) return;

            // verify first res ref is in bounds
            if ((mRFL.offset + (mRFL.size * refCount)) > streamEnd) return;

            // search for the desired resource id
            mData.offset = 0;
            for (refIter = 0; refIter < refCount; refIter++)
            {                
                if (mRFL.resid == inID)
                {
                    // Data offsets in a reference are relative to the start of the resource data
                    // block.
                    mData.SetData(mStream, mHeader.resdata_offset + mRFL.attr_data_offset);
                    break;
                }

                // continue search at next type entry
                mRFL.SetData(mStream, mRFL.offset + mRFL.size);
            }

            // if our data block address is invalid, ignore the after loop
            if (mData.offset == 0) return;

            // verify resource length is in bounds
            if (mData.res_length < 0) return;
            // The value returned skips the 4-byte length prefix of the resource data.
            if ((mData.offset + mData.size + mData.res_length) > streamEnd) return;

            outData = mData.offset + mData.size;
            outLen  = mData.res_length;
        }


        /* resource fork struct classes */

		private class ResHeader
		{
			public int size;
			public int offset;
			public int resdata_offset;
			public int resmap_offset;
			public int resdata_length;
			public int resmap_length;
			
			public void SetData(SuperStream inStream, int inOffset)
			{
				size = 16;              // always the same size
				offset = inOffset;      // we may need to offset from beginning of stream

				inStream.Position = offset;		
				resdata_offset    = inStream.GetMacLONG();
				
				inStream.Position = offset + 4;
				resmap_offset     = inStream.GetMacLONG();
		
				inStream.Position = offset + 8;
				resdata_length    = inStream.GetMacLONG();
				
				inStream.Position = offset + 12;
				resmap_length     = inStream.GetMacLONG();
			}
		}


		private class ResMap 
		{
			public int       offset;
			
			public ushort    resourcetypelist_offset;
			public ushort    numtypes_zbased;

			public void SetData(SuperStream inStream, int inOffset)
			{
				offset = inOffset;      // we may need to offset from beginning of stream

				inStream.Position = offset + 24;			
				resourcetypelist_offset = inStream.GetMacWORD();
				
				inStream.Position = offset + 28;
				numtypes_zbased         = inStream.GetMacWORD();
			}
		}


		private class ResType
		{
			public int      size;
			public int      offset;
			
			public uint     restype;
			public ushort   numres_zbased;
			public ushort   referencelist_offset;

			public void SetData(SuperStream inStream, int inOffset)
			{
				size = 8;
				offset = inOffset;

				inStream.Position = offset;			
				restype = inStream.GetMacDWORD();
				
				inStream.Position = offset + 4;
				numres_zbased = inStream.GetMacWORD();

				inStream.Position = offset + 6;
				referencelist_offset = inStream.GetMacWORD();
			}
		}


		private class ResRef
		{
			public int      size;
			public int      offset;

			public ushort   resid;
			public int      attr_data_offset;

			public void SetData(SuperStream inStream, int inOffset)
			{
				size = 12;
				offset = inOffset;

				inStream.Position = offset;			
				resid = inStream.GetMacWORD();
				
				inStream.Position = offset + 4;
				attr_data_offset = inStream.GetMacLONG();
				// The low 24 bits hold the data offset.
				attr_data_offset = attr_data_offset & 0x00ffffff;
			}
		}


		private class ResData
		{
			public int size;
			public int offset;
			public int res_length;

			public void SetData(SuperStream inStream, int inOffset)
			{
				size = 4;
				offset = inOffset;

				inStream.Position = offset;			
				res_length = inStream.GetMacLONG();
			}
		}
    }
}
