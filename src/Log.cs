using System.Collections;
using System.Diagnostics;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// Writes errors through System.Diagnostics.Trace
	/// </summary>
	internal class Log
	{
		private static Hashtable mMessages = new Hashtable();


		/// <summary>
		/// Writes the message the first time that text comes, and drops repeats.
		/// </summary>
		public static void UniqueError(string inMessage)
		{
			lock (mMessages.SyncRoot) {
				if (mMessages.Contains(inMessage)) return;
				mMessages[inMessage] = true;
			}
			Trace.TraceError(inMessage);
		}
	}
}
