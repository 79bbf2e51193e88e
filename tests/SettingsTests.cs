using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void ReadsEachGroupFromWebConfigAndKeepsDefaultsForMissingOrBadValues()
		{
			// Read inside Host.Run, as Program reads its settings inside an application host.
			var values = Host.Run(() => (
				Settings.Current.Advanced.ChunkSize,
				Settings.Current.QueryFields.UploadID,
				Settings.Current.Notes.Connecting,
				Settings.Current.Advanced.Optimization,
				Settings.Current.Advanced.LogExceptions,
				Settings.Current.Notes.Finishing));

			// These are web.config values or the defaults.
			Assert.Equal((4096, "ID", "Waiting for the upload...", true, false, "Finishing..."), values);
		}
	}
}
