using System.Collections;
using System.Diagnostics;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// Writes errors through System.Diagnostics.Trace
	/// </summary>
	internal class Log
	{
		private static Hashtable sMessages = new Hashtable();


		/// <summary>
		/// Writes the message the first time that text comes, and drops repeats.
		/// </summary>
		public static void UniqueError(string inMessage)
		{
			lock (sMessages.SyncRoot) {
				if (sMessages.Contains(inMessage)) return;
				sMessages[inMessage] = true;
			}
			Trace.TraceError(inMessage);
		}
	}
}
