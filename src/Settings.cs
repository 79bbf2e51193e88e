/*
 * Exposes the upload component's configuration as one process-wide object, read from three
 * web.config sections: advanced options, query field names and status note texts. Current returns
 * the static instance, and each section object is built on its first property read. Its
 * constructor fetches the section through HttpContext.Current.GetConfig and replaces each field
 * default with the configured value when one is present and converts. GetBool, GetString and
 * GetInt fall back to the passed default on any failure, so a missing section or key leaves the
 * defaults in place.
 */
using System;
using System.Web;
using System.Collections;

namespace WebSupergoo.ABCUpload6{
#region Classes

/// <summary>
/// Class Settings.
/// </summary>
internal class Settings{

     //++
     // Members 
     //--

     private static  Settings           sSettings = new Settings();
     
     /// <summary>
     /// Each section starts null and is filled on its first property read. After that the same
     /// object, holding the values read at that moment, is returned for as long as this static
     /// instance lives.
     /// </summary>
     private         AdvancedSettings   mAdvanced;
     private         QueryFieldsSettings   mQueryFields;
     private         NotesSettings      mNotes;


     //++
     // Constructors and Finalizers 
     //--

     /// <summary>
     /// Constructor.
     /// </summary>
     private Settings(){

          // The constructor is private, so the static sSettings is the only instance. Sections
          // stay null here so that no configuration is read until a property asks for it.
          mAdvanced = null;
          mQueryFields = null;
          mNotes    = null;
     }


     //++
     // Properties 
     //--

     /// <summary>
     /// Property Current.
     /// </summary>
     public static Settings Current {
        get {
           return sSettings;
        }
     }


     /// <summary>
     /// Property Advanced.
     /// </summary>
     public AdvancedSettings Advanced {
        get {

           // The first read runs the constructor, which needs HttpContext.Current, so it must
           // happen during a request; later reads return the cached object.
           if( mAdvanced == null ){
               mAdvanced = new AdvancedSettings();
           }

           return mAdvanced;
        }
     }

     /// <summary>
     /// Property QueryFields.
     /// </summary>
     public QueryFieldsSettings QueryFields {
        get {

           if( mQueryFields == null ){
               mQueryFields = new QueryFieldsSettings();
           }

           return mQueryFields;
        }
     }

     /// <summary>
     /// Property Notes.
     /// </summary>
     public NotesSettings Notes {
        get {

           if( mNotes == null ){
               mNotes = new NotesSettings();
           }

           return mNotes;
        }
     }


     //++
     // Protected & Private 
     //--

     private static Boolean GetBool( 
                                       IDictionary  theConfig 
                                     , String       inKey
                                     , Boolean      inDefault
     ){

          // A null section skips the lookup and returns inDefault. A missing key, whether it reads
          // as null and fails on ToString or throws itself, and a failed conversion both land in
          // the empty catch, which keeps the default; for example a value of "yes" makes
          // Convert.ToBoolean throw.
          try{

               if( theConfig != null ){

                    inDefault = Convert.ToBoolean( theConfig[inKey].ToString() );
               }
          }
          catch{
          }

          return inDefault;
     }

     private static String GetString( 
                                       IDictionary  theConfig
                                     , String       inKey
                                     , String       inDefault 
     ){

          // Same fallback rules as GetBool but with no conversion, so any non-null value is taken
          // as its string, including an empty one.
          try{
               if( theConfig != null ){

                    inDefault = theConfig[inKey].ToString();
               }
          }
          catch{
          }

          return inDefault;
     }

     private static Int32 GetInt( 
                                     IDictionary    theConfig
                                   , String         inKey
                                   , Int32          inDefault 
     ){

          // Convert.ToInt32 throws for non-numeric or out-of-range text such as "8k", which keeps
          // the default; "16384" gives 16384.
          try{

               if( theConfig != null ){

                    inDefault = Convert.ToInt32( theConfig[inKey].ToString() );
               }
          }
          catch{
          }

          return inDefault;
     }

     //++
     // Nested Classes 
     //--


     //++
     // Class Advanced.
     //--
     public class AdvancedSettings{

        public bool EnableProgressBar = true;
        public bool FixCorruptUploads = true;
        public bool EnableLargeUploads = true;
		public bool MultiThreaded = true;
        public bool Optimization = true;
        public bool LogExceptions = false;
        
        /// <summary>
        /// Defaults to 8192 bytes. StateInfo divides 65536 by this value to size its rate history,
        /// so 8192 gives 8 slots.
        /// </summary>
        public int ChunkSize = 8 * 1024;
        public string TempDirectory = "";

        public string Serial = "";

	    public AdvancedSettings(){
            // The section is read once per object. A null result, meaning no such section, makes
            // every Get call below return the field's initializer value.
            IDictionary config = (IDictionary)HttpContext.Current.GetConfig( "websupergoo.abcupload/advanced" );

         EnableProgressBar = GetBool( config, "enableProgressBar", EnableProgressBar );
         FixCorruptUploads = GetBool( config, "fixCorruptUploads", FixCorruptUploads );
         EnableLargeUploads = GetBool( config, "enableLargeUploads", EnableLargeUploads );
         MultiThreaded = GetBool( config, "multiThreaded", MultiThreaded );
         Optimization = GetBool(config, "optimization", Optimization);

         ChunkSize = GetInt( config, "chunkSize", ChunkSize );
         TempDirectory = GetString( config, "tempDirectory", TempDirectory );
         LogExceptions = GetBool( config, "logExceptions", LogExceptions );
         
         Serial = GetString( config, "serial", Serial );

        }

     }

     //++
     // Class QueryFields.
     //--
     public class QueryFieldsSettings{

        /// <summary>
        /// Both defaults can be overridden by the uploadID and dumpPath keys; DumpPath stays empty
        /// unless configured.
        /// </summary>
        public String UploadID = "UploadID";
        public String DumpPath = "";

	    public QueryFieldsSettings(){
            IDictionary config = (IDictionary)HttpContext.Current.GetConfig( "websupergoo.abcupload/queryfields" );

            UploadID = GetString( config, "uploadID", UploadID );
            DumpPath = GetString( config, "dumpPath", DumpPath );
        }

    }

     //++
     // Class Notes.
     //--
     public class NotesSettings{

        /// <summary>
        /// These are the default status texts. Exception holds a {0} format placeholder, and
        /// Connecting is also the note that SharedState.Find gives to an ID it does not hold.
        /// </summary>
        public String Exception = "An error occurred. {0}";
        public String Connecting = "Connecting...";
        public String GettingSize = "Getting upload size...";
        public String CheckingSize = "Checking upload size...";
        public String Preloading = "Getting preloaded data...";
        public String Transferring = "Transferring data...";
        public String Finishing = "Finishing...";
        public String UploadStopped = "Upload stopped unexpectedly...";
        public String UploadTooLarge = "Upload size is greater than the maximum allowed...";

	    public NotesSettings(){
            IDictionary config = (IDictionary)HttpContext.Current.GetConfig( "websupergoo.abcupload/notes" );

            Exception = GetString( config, "exception", Exception );
            Connecting = GetString( config, "connecting", Connecting );
            GettingSize = GetString( config, "gettingSize", GettingSize );
            CheckingSize = GetString( config, "checkingSize", CheckingSize );
            Preloading = GetString( config, "preloading", Preloading );
            Transferring = GetString( config, "transferring", Transferring );
            Finishing = GetString( config, "finishing", Finishing );
            UploadStopped = GetString( config, "uploadStopped", UploadStopped );
            UploadTooLarge = GetString( config, "uploadTooLarge", UploadTooLarge );
        }

     }


}

#endregion
}
