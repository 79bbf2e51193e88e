using System.Linq;
using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class SharedStateTests
	{
		[Fact]
		public void CreatesFindsListsAndDeletesStatesByID()
		{
			var seen = Host.Run(() => {
				int id = SharedState.GetNewID();
				StateInfo state = SharedState.Create(id);
				bool stored = SharedState.Find(id) == state && SharedState.GetIDs().Contains(id);
				SharedState.Delete(id);
				StateInfo unknown = SharedState.Find(id);
				// Find for a deleted ID builds a fresh, unstored state each call, so two calls
				// differ.
				bool gone = unknown != state && SharedState.Find(id) != unknown && !SharedState.GetIDs().Contains(id);
				return (stored, gone, unknown.Note, state.Note);
			});

			Assert.Equal((true, true, "Waiting for the upload...", ""), seen);
		}

		[Fact]
		public void NewIDsAreNeverNegative()
		{
			// Only the sign is checked here, not uniqueness.
			Assert.All(Enumerable.Range(0, 200).Select(i => SharedState.GetNewID()), id => Assert.True(id >= 0));
		}
	}
}
