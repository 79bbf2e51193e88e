using System.Diagnostics;
using System.Threading;
using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class StateInfoTests
	{
		[Fact]
		public void PercentDoneStaysAt95UntilFinishedWithAllBytes()
		{
			StateInfo state = new StateInfo(1, "", 8192);
			Assert.Equal(0, state.PercentDone());
			state.SetState(500, 1000);
			// Until finished, progress is scaled to 95: 500/1000 × 95 = 47.5, shown as 47.
			Assert.Equal(47, state.PercentDone());
			state.Finished = true;
			// Finished alone is not enough without all bytes.
			Assert.Equal(47, state.PercentDone());
			state.SetState(1000, 1000);
			Assert.Equal(100, state.PercentDone());
			state.Finished = false;
			Assert.Equal(95, state.PercentDone());
		}

		[Fact]
		public void SecondsLeftAndAverageSpeedComeFromBytesDoneAndElapsedTime()
		{
			StateInfo state = new StateInfo(1, "", 8192);
			Assert.Equal(0, state.SecondsLeft());
			Thread.Sleep(100);
			state.SetState(250, 1000);

			double before = state.ElapsedMS / 1000;
			double left = state.SecondsLeft();
			double average = state.BytesPerSecondAverage();
			double after = state.ElapsedMS / 1000;

			// 250 of 1000 bytes in t seconds leaves 750 at 250/t bytes/s, which is 3t; t is taken
			// before and after.
			Assert.InRange(left, 3 * before, 3 * after);
			Assert.InRange(average, 250 / after, 250 / before);
		}

		[Fact]
		public void CurrentSpeedSpansTheRingOfSlots()
		{
			// 32768-byte chunks give two slots: after three updates they hold the last two, and the
			// newer one's bytes came within their span
			StateInfo state = new StateInfo(1, "", 32768);
			state.SetState(1000, 10000);
			Thread.Sleep(20);
			Stopwatch span = Stopwatch.StartNew();
			state.SetState(3000, 10000);
			Thread.Sleep(110);
			state.SetState(6000, 10000);
			span.Stop();
			// The 3000 bytes between the last two updates came at least 110 ms apart and within
			// the stopwatch span.
			Assert.InRange(state.BytesPerSecondCurrent(), 3000 / span.Elapsed.TotalSeconds, 3000 / 0.1);

			StateInfo single = new StateInfo(1, "", 65536);
			single.SetState(1000, 10000);
			Thread.Sleep(20);
			single.SetState(3000, 10000);
			// With one slot there is no older slot to measure from, so the speed is 0.
			Assert.Equal(0, single.BytesPerSecondCurrent());
		}
	}
}
