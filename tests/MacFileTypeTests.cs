using Microsoft.Win32;
using WebSupergoo.ABCUpload6;
using Xunit;

namespace Backend.Tests
{
	public class MacFileTypeTests
	{
		[Fact]
		public void UsesBuiltInTableInOrderThenTheType()
		{
			Assert.Equal("HQX", MacFileType.InferFileType("TEXT", "BNHQ"));
			Assert.Equal("TXT", MacFileType.InferFileType("TEXT", "R*ch"));
			Assert.Equal("DOC", MacFileType.InferFileType("????", "MSWD"));
			Assert.Equal("XYZW", MacFileType.InferFileType("XYZW", "abcd"));
		}

		/// <summary>
		/// Written under the very paths that MacFileType reads, trailing backslash and all: Mono's
		/// registry keeps the values of a path with and without it apart until they are flushed.
		/// </summary>
		[Fact]
		public void ReadsServicesForMacintoshTablesFirst()
		{
			RegistryKey types = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\Type_Creators\");
			RegistryKey exts = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\Extensions\");
			try {
				types.SetValue("77", new string[] { "CREATOR=CARO", "TYPE=PDF" }, RegistryValueKind.MultiString);
				exts.SetValue("ACR", new string[] { "ID=77" }, RegistryValueKind.MultiString);

				Assert.Equal("ACR", MacFileType.InferFileType("PDF ", "CARO"));
			} finally {
				types.DeleteValue("77");
				exts.DeleteValue("ACR");
				types.Close();
				exts.Close();
			}
		}
	}
}
