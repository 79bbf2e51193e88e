/*
 * Keeps upload progress records in one static Hashtable keyed by integer ID, shared by every
 * request in the process. GetNewID makes a random non-negative ID, Create registers a new
 * StateInfo under it, Find reads it back and Delete removes it. Writes and enumeration lock the
 * table's SyncRoot, and Create and Delete both call Purge, which drops expired records.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace WebSupergoo.ABCUpload6{

#region Classes

/// <summary>
/// Class SharedState
/// </summary>
internal class SharedState{

     //++
     // Members
     //--

     private static Hashtable sStateInfoDB = new Hashtable();


     //++
     // Constructors and Finalizers 
     //--

     public SharedState(){

     }

     //++
     // Methods 
     //--

     public static int GetNewID(){

          byte[]   bytes;

          bytes = new byte[4];

          using( RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider() ){

               rng.GetBytes( bytes );
          }

          // Masking with 0x7FFFFFFF clears the sign bit, so the result is in 0 to 2147483647;
          // bytes that read as -1 become 2147483647.
          return BitConverter.ToInt32( bytes, 0 ) & 0x7FFFFFFF;
     }

     public static StateInfo Create( int inID ){

          StateInfo   result;

          Purge();

          result = new StateInfo(inID, "", Settings.Current.Advanced.ChunkSize );

          lock( sStateInfoDB.SyncRoot ){

               sStateInfoDB[inID] = result;
          }

          return result;
     }

     public static void Delete( int inID ){

          lock( sStateInfoDB.SyncRoot ){

               sStateInfoDB.Remove( inID );
          }

          Purge();
     }

     public static StateInfo Find( int inID ){

          StateInfo   state;

          state = (StateInfo)sStateInfoDB[inID];

          if( state == null ){

               // An unknown or purged ID gets a fresh record with the Connecting note. That record
               // is not stored, so any updates made to it are lost.
               state = new StateInfo(inID, Settings.Current.Notes.Connecting, Settings.Current.Advanced.ChunkSize );
          }

          return state;
     }


     public static int[] GetIDs(){

          int[]  result;

          lock( sStateInfoDB.SyncRoot ){

               result = new int[sStateInfoDB.Count];

               sStateInfoDB.Keys.CopyTo( result, 0 );
          }

          return result;
     }


     private static void Purge(){

          StateInfo   state;
          ArrayList   purgeKeys;

          lock( sStateInfoDB.SyncRoot ){

               purgeKeys = new ArrayList();

               // Expired keys are gathered first and removed after the loop, because changing a
               // Hashtable while enumerating it throws.
               foreach( DictionaryEntry de in sStateInfoDB ){

                    state = (StateInfo)de.Value;

                    if( state.Expired() ){

                         purgeKeys.Add( de.Key );
                    }
               }

               foreach( object key in purgeKeys ){

                    sStateInfoDB.Remove( key );
               }
          }
     }


}

#endregion
}
