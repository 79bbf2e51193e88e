using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using WebSupergoo.ABCUpload6;

namespace Example
{
	/// <summary>
	/// Runs the back end's jobs on a MacBinary file, inside an ASP.NET application domain over
	/// this folder: upload progress, decoding, saving with the forks, finding a resource
	/// </summary>
	public class Program : MarshalByRefObject
	{
		public static int Main(string[] inArgs)
		{
			if (inArgs.Length != 2 && inArgs.Length != 4) {
				Console.WriteLine("usage: Example.exe INPUT OUTDIR [TYPE ID]");
				return 1;
			}
			// The application host is rooted at this folder, so web.config is read from here.
			string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
			// Program derives from MarshalByRefObject, so host is a proxy and Run executes in the
			// new ASP.NET domain.
			Program host = (Program) ApplicationHost.CreateApplicationHost(typeof(Program), "/", folder);
			return host.Run(inArgs);
		}

		public int Run(string[] inArgs)
		{
			// Gives this thread a current context from a dummy request whose output goes into a
			// discarded StringWriter.
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
			try {
				MemoryStream input = Upload(inArgs[0]);

				MacBinary mac = new MacBinary();
				// The length is cast to int, so inputs are taken to be under 2 GB.
				mac.SetData(new SuperStream(input, 0, (int) input.Length), "application/x-macbinary");
				if (!mac.IsOK()) {
					Console.WriteLine(inArgs[0] + " is not a MacBinary file");
					return 1;
				}
				string xt = mac.GetFileXt();
				Console.WriteLine("type {0}, creator {1}, extension {2}, data fork {3} bytes, resource fork {4} bytes",
					SuperStream.OSTypeToString(mac.MacType), SuperStream.OSTypeToString(mac.MacCreator), xt,
					mac.DataStream.Length, mac.RezStream.Length);

				// Keeps the input's base name with the Finder type's extension, e.g. "notes.bin"
				// of type TEXT gives "notes.TXT".
				string path = Path.Combine(inArgs[1], Path.GetFileNameWithoutExtension(inArgs[0]) + "." + xt);
				// Save throws IOException if the file exists, and the catch below turns that into
				// exit code 1.
				new MacFile(mac).Save(path);
				Console.WriteLine("saved " + path);

				if (inArgs.Length == 4) {
					RezFork rez = new RezFork();
					rez.SetData((SuperStream) mac.RezStream);
					// TYPE must be four characters, trailing spaces included ("STR "); a bad ID
					// makes ushort.Parse throw.
					rez.GetRezByID(SuperStream.StringToOSType(inArgs[2]), ushort.Parse(inArgs[3]), out int offset, out int length);
					// GetRezByID reports a missing resource as offset 0 and length 0.
					if (offset == 0) {
						Console.WriteLine("the resource fork has no {0} {1}", inArgs[2], inArgs[3]);
					} else {
						Console.WriteLine("{0} {1} at {2}, {3} bytes", inArgs[2], inArgs[3], offset, length);
					}
				}
				return 0;
			} catch (Exception x) {
				Console.WriteLine(x.Message);
				return 1;
			}
		}


		/// <summary>
		/// Reads the file in chunks of the configured size, keeping its progress as an upload's.
		/// </summary>
		private static MemoryStream Upload(string inPath)
		{
			int id = SharedState.GetNewID();
			// For an unknown ID, Find gives the waiting note before Create stores a state.
			Console.WriteLine(SharedState.Find(id).Note);
			StateInfo state = SharedState.Create(id);
			MemoryStream input = new MemoryStream();
			using (FileStream file = File.OpenRead(inPath)) {
				byte[] chunk = new byte[Settings.Current.Advanced.ChunkSize];
				int read;
				while ((read = file.Read(chunk, 0, chunk.Length)) > 0) {
					input.Write(chunk, 0, read);
					state.Note = Settings.Current.Notes.Transferring;
					state.SetState((int) input.Length, (int) file.Length);
					Print(state);
				}
			}
			state.Note = Settings.Current.Notes.Finishing;
			// PercentDone reaches 100 only once Finished is set and all bytes are counted, so this
			// print shows 100.
			state.Finished = true;
			Print(state);
			SharedState.Delete(id);
			return input;
		}

		private static void Print(StateInfo inState)
		{
			Console.WriteLine("{0} {1} %, {2:0} bytes/s", inState.Note, inState.PercentDone(), inState.BytesPerSecondAverage());
		}
	}
}
