/*
 * Tracks one upload's progress: byte counts, start and finish flags, a note, a file name and a
 * ring of recent transfer samples used for rate estimates. SetState records each progress report,
 * storing the byte increase and its time in the next ring slot. Every property read except ID
 * refreshes the touch time, as SetState does, and Expired reports whether 60 seconds have passed
 * since then. PercentDone, SecondsLeft and the two rate methods derive display figures from the
 * counts, the time since construction and the ring.
 */
using System;

namespace WebSupergoo.ABCUpload6{

#region Classes

/// <summary>
/// Class StateInfo
/// </summary>
internal class StateInfo{

     //++
     // Members 
     //--

     private int       mID;
     private int       mBytesTotal;
     private int       mBytesDone;
     private bool      mStarted;
     private bool      mFinished;
     private DateTime  mStartTime;
     private DateTime  mTouchTime;
     private string    mNote;
     private Byte[]    mFileName;
     private int       mDataIndex;
     private DateTime[]mDataTime;
     private int[]     mDataSize;

     //++
     // Constructors and Finalizers 
     //--

     public StateInfo( int    inID
                 	   , string inNote
                       , int    inChunkSize
     ){

          int    i;
          int    dataSlots;

          //++mID
        
          mID = inID;

          //++mBytesTotal
        
          mBytesTotal = 0;
        
          //++mBytesDone
        
          mBytesDone = 0;
        
          //++mStarted
        
          mStarted = false;
          
          //++mFinished
        
          mFinished = false;
          
          //++StartTime
        
          mStartTime = DateTime.Now;

          //++mTouchTime
        
          mTouchTime = DateTime.Now;

          //++mNote
        
          mNote = inNote;


          //++mFileName
        
          mFileName = new byte[0];

          //++mDataTime
        
          dataSlots = 1;

          // The ring spans about 64 KB of chunks: a chunk size of 8192 gives 8 slots and 1000
          // gives 65, while zero, negative values or 65536 and above give one slot.
          if( inChunkSize > 0
               && inChunkSize < 65536
          ){
               dataSlots = 65536 / inChunkSize;
          }

          mDataIndex = 0;
          
          mDataTime  = new DateTime[dataSlots];

          // Unused slots carry the creation time and zero bytes, so until the ring fills, the
          // current rate is measured from creation.
          for( i = 0; i < dataSlots; i++ ){

               mDataTime[i] = mTouchTime;
          }

          //++mDataSize
        
          mDataSize  = new int[dataSlots];

          for( i = 0; i < dataSlots; i++ ){

               mDataSize[i] = 0;
          }
     }


     //++
     // Methods 
     //--

     public void SetState(int inDone
                          , int inTotal
     ){

          int    lastData;
          
          // DateTime.Now has 10 to 15 ms resolution 
          // Use a logical variable to determine start (its possible the client just sits on the last of data) 

          lastData  = inDone - mBytesDone;
          
          // lastData is the increase since the previous call. The totals are overwritten rather
          // than added to, so callers pass running counts.
          mBytesDone  = inDone;
          mBytesTotal = inTotal;

          mStarted = true;

          mTouchTime = DateTime.Now;

          mDataTime[mDataIndex] = mTouchTime;
          mDataSize[mDataIndex] = lastData;

          // The index wraps around, so it always points at the oldest slot, which is the next one
          // to be overwritten.
          if( ++mDataIndex >= mDataTime.Length ){
               mDataIndex = 0;
          }
     }

     //++
     // Properties 
     //--

     /// <summary>
     /// Property ID.
     /// </summary>
     public int ID{

          get{
               return mID;
          }

     }

     /// <summary>
     /// Property BytesDone.
     /// </summary>
     public int BytesDone{

          get{
               // Reading a value counts as activity, so a client that keeps polling keeps the
               // record from expiring even if SetState stops being called.
               Touch();
               return mBytesDone;
          }

     }

     /// <summary>
     /// Property BytesTotal.
     /// </summary>
     public int BytesTotal{

          get{
               Touch();
               return mBytesTotal;
          }

     }

     /// <summary>
     /// Property Started.
     /// </summary>
     public bool Started{

          get{
               Touch();
               return mStarted;
          }

     }


     /// <summary>
     /// Property Finished;
     /// </summary>
     public bool Finished {
		
		     get { 
                Touch();
			    return mFinished; 
		     }

		     set {
			    mFinished = value;
		     }

     }

     /// <summary>
     ///  Property Note;
     /// </summary>
     public string Note {
		
		     get { 
                Touch();
			    return mNote; 
		     }

		     set {
			    mNote = value;
		     }

     }

     /// <summary>
     ///  Property FileName;
     /// </summary>
     public Byte[] FileName {
		
		     get { 
                Touch();
			    return mFileName; 
		     }

		     set {
			    mFileName = value;
		     }

     }

     /// <summary>
     ///  Property ElapsedMS;
     /// </summary>
     public double ElapsedMS {
		
		     get { 
		          Touch();

                TimeSpan ts;

                // Time is measured from construction, not from the first SetState, so connection
                // time counts toward the averages and the time left.
                ts = DateTime.Now.Subtract( mStartTime );
			    return ts.TotalMilliseconds; 
		     }

     }


     public void Touch(){

          mTouchTime = DateTime.Now;
     }


     public bool Expired(){

          DateTime  purgeTime;

          // A record last touched 10 seconds ago is live; one last touched 61 seconds ago is
          // expired.
          purgeTime = mTouchTime.AddSeconds( 60 );

          return DateTime.Compare(   purgeTime
                                   , DateTime.Now 
                              )
                 < 0;
     }
  
     public double PercentDone(){

          double result;
          
          result = 0;

          // Only a finished upload whose counts match gets 100. Otherwise progress is scaled to at
          // most 95 and truncated: 512 of 1024 bytes gives 47.5, returned as 47. A complete but
          // unfinished upload shows 95.
          if( mBytesDone == mBytesTotal && mFinished ){

               result = 100;
          }
          else if( mBytesTotal > 0 ){

               result = (double)mBytesDone / mBytesTotal * 95;
          }
          
          return (int)result;
     }

     public double SecondsLeft(){

          double timeLeft;
          
          double elapsedMS;
          
          timeLeft = 0;

          elapsedMS = ElapsedMS;

          // Projects the total time as elapsed times total over done, then subtracts elapsed: 25
          // of 100 bytes after 10000 ms gives 40000 - 10000 = 30000 ms, returned as 30 seconds.
          // With nothing done it returns 0.
          if( mBytesDone > 0 ){

               timeLeft = (double)mBytesTotal / mBytesDone * elapsedMS - elapsedMS;
          }
          
          return timeLeft / 1000;
     }


     public double BytesPerSecondAverage(){

          double bytesPerSecond;
          
          double elapsedSeconds;
          
          bytesPerSecond = 0;

          elapsedSeconds = ElapsedMS / 1000;

          if( elapsedSeconds > 0 ){

               // Bytes per second over the whole upload.
               bytesPerSecond = mBytesDone / elapsedSeconds;
          }
          
          return bytesPerSecond;
     }


     public double BytesPerSecondCurrent(){

          int    i;
          int    j;

          double dataSpan;
          
          double result;

          int    bytes;
          int    bytesUsed;
          
          result = 0;


          // Calculate the slots to span

          i = mDataIndex - 1;

          // i is the newest slot, the one just before the write index, wrapping to the end of the
          // ring.
          if( i < 0 ){
               i = mDataTime.Length - 1;
          }

          // j, the slot after the newest, is the oldest one. With a single slot, i and j coincide,
          // the span is zero and the rate is 0.
          j = i + 1;

          if( j >= mDataTime.Length ){
               j = 0;
          }


          // Calculate the time span in Seconds
          
          dataSpan = mDataTime[i].Subtract( mDataTime[j] ).TotalSeconds;
          
          if( dataSpan > 0 ){

               // The oldest slot's bytes came before the span starts, so they are left out.
               bytesUsed = - mDataSize[j];

               // Sums the slots after the oldest, over the time from oldest to newest.
               for( j = 0, i = mDataSize.Length; j < i; j++ ){

                    bytes = mDataSize[j];

                    bytesUsed  += bytes;
               }

               // For example, with 8 slots, the oldest at 0 s, the newest at 2 s and seven later
               // slots of 1000 bytes each, the result is 7000 / 2 = 3500 bytes per second.
               result = bytesUsed / dataSpan;
          }
          
          return result;
     }


}

#endregion
}
