using System;
using System.Collections;
using Microsoft.Win32;
using WebSupergoo.ABCUpload6;

namespace WebSupergoo.ABCUpload6
{
	/// <summary>
	/// A simple class that can figure out a file extension based on finder type and 
	/// creator OSTypes
	/// </summary>
	internal class MacFileType
	{
		// registry lookup paths
		private const string RegPathMacFilePars = @"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\";
		private const string RegPathMacFileType = @"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\Type_Creators\";
		private const string RegPathMacFileExts = @"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\Extensions\";


		// Sample table of file types
		// You can edit these and add more, by editing the Init function
		private static ArrayList FileTypes = Init(new ArrayList());
		// used by the InferFileTypeHW() function below
		private static uint BlankType = SuperStream.StringToOSType("----");  // when type|creator = '----', it matches any type|creator

		// very simple struct for containing info about a file type
		public class FileTypeEntry
		{
			public FileTypeEntry() {}
			public uint   type;
			public uint   creator;
			public string xt;
			public string desc;
		}



		/// <summary>
		/// Convenience overload that turns four-character type and creator strings into OSType
		/// values before the lookup.
		/// </summary>
		public static string InferFileType(string inType, string inCreator)
		{
			return InferFileType(
				SuperStream.StringToOSType(inType),
				SuperStream.StringToOSType(inCreator)
				);
		}
		


		/// <summary>
		/// Lookup order is the Services for Macintosh registry tables, then the hardcoded table,
		/// then the type code itself, so the result is never empty when the type has text.
		/// </summary>
		public static string InferFileType(uint inType, uint inCreator)
		{
			// look in registry (for when SFM is installed)
			// if not there, then look in hardcoded list
			// if not there, just use type as extension

			string ret_xt = "";

			// SFM tables may be there, so try those first
			try {
				// A missing registry key makes OpenSubKey return null and the call throw, so any
				// registry failure is logged and falls through to the hardcoded table.
				ret_xt = InferFileTypeSFM(inType, inCreator); 
			} catch (Exception x) {
				Log.UniqueError("Unable to read Services for Macintosh prefrences from Registry. " + x.Message);
			}

			if (ret_xt == "") {
				ret_xt = InferFileTypeHW(inType, inCreator);
				if (ret_xt == "") {
					// Last resort: the raw four-character type becomes the extension, e.g. type
					// "XYZW" gives "XYZW", spaces and case kept.
					ret_xt = SuperStream.OSTypeToString(inType);
				}
			}

			return ret_xt;
		}



		/// <summary>
		/// Two-step registry lookup: match a type/creator pair to an ID, then find the extension
		/// whose value names that ID. Returns "" when either step finds nothing.
		/// </summary>
		private static string InferFileTypeSFM(uint inType, uint inCreator)
		{
			// Trim drops the trailing spaces of codes such as "ZIP " so they compare equal to the
			// registry strings.
			string findType = "TYPE=" + SuperStream.OSTypeToString(inType).Trim();
			string findCreator = "CREATOR=" + SuperStream.OSTypeToString(inCreator).Trim();
			string foundID = null;
			string foundXt = "";

			// find ID that corresponds to the given type/creator
			RegistryKey key = Registry.LocalMachine.OpenSubKey(RegPathMacFileType);
			string[] valueNames = key.GetValueNames();
			foreach (string id in valueNames)
			{
				try {
					Array value = (Array)key.GetValue(id);
					// Each value is read as a string array with the creator at index 0 and the
					// type at index 1. Values of another shape throw and are skipped by the catch.
					if ((string)value.GetValue(0) != findCreator) continue;
					if ((string)value.GetValue(1) != findType) continue;
					foundID = "ID=" + id;
				} catch {
					continue;
				}
				// Reached only on a match; the first matching ID wins.
				break;
			}
			key.Close();

			// find Xt that corresponds to the ID
			if (foundID != null)
			{
				key = Registry.LocalMachine.OpenSubKey(RegPathMacFileExts);
				valueNames = key.GetValueNames();
				foreach (string xt in valueNames)
				{
					try {
						Array value = (Array)key.GetValue(xt);
						// The first element of each extension value holds the "ID=" string to
						// compare against.
						if ((string)value.GetValue(0) != foundID) continue;
						foundXt = xt;
					} catch {					
						continue;
					}
					break;
				}
				key.Close();
			}
			return foundXt;
		}



		/// <summary>
		/// Linear search of the hardcoded table where the first match wins, so order matters.
		/// Specific type/creator pairs must come before "----" wildcard rows. For example,
		/// TEXT/BNHQ gives HQX only because it sits above TEXT/---- which gives TXT.
		/// </summary>
		private static string InferFileTypeHW(uint inType, uint inCreator)
		{
			foreach (FileTypeEntry entry in FileTypes)
			{
				bool type_match    = (entry.type == inType)    || (entry.type == BlankType);
				bool creator_match = (entry.creator == inCreator) || (entry.creator == BlankType);
				if (type_match) if (creator_match) return entry.xt;
			}
			return "";
		}



		// initializes hardcoded table of common mac file types
		private static ArrayList Init(ArrayList inList)
		{
			// adobe
			AddEntry(inList, "AB65", "AD65", "P65", "Pagemaker 6.5");
			// Type and creator strings must be four characters. Trailing spaces are significant,
			// as in "ZIP " and "PDF ".
			AddEntry(inList, "ALB4", "ALD4", "PM4", "Pagemaker 4");
			AddEntry(inList, "ALB5", "ALD5", "PM5", "Pagemaker 5");
			AddEntry(inList, "ALB6", "ALD6", "PM6", "Pagemaker 6");
			AddEntry(inList, "ART3", "TEXT", "AI",  "Illustrator 3");
			AddEntry(inList, "ART4", "TEXT", "AI",  "Illustrator");
			AddEntry(inList, "ART5", "TEXT", "AI",  "Illustrator");
			// aldus
			AddEntry(inList, "DPRO", "dDOC", "MDP", "MacDraw Pro");
			AddEntry(inList, "FH50", "AGD1", "FH5", "Freehand 5");
			AddEntry(inList, "FHD3", "FHA3", "FH3", "Freehand 3");
			AddEntry(inList, "FMP3", "FMP3", "FP3", "FileMaker Pro");
			// adobe
			AddEntry(inList, "FXTC", "EggP", "AEP", "After Effects Project");
			// adobe
			AddEntry(inList, "InDd", "inDn", "IND", "Indesign Document");
			// macromedia
			AddEntry(inList, "MV93", "MD93", "DIR", "Macromedia Director");
			// adobe
			AddEntry(inList, "StMI", "TEXT", "HTM", "PageMill HTML page");
			AddEntry(inList, "TEXT", "BNHQ", "HQX", "BinHex");
			// corel
			AddEntry(inList, "WP42", "SSIW", "WP4", "Wordperfect 4");
			AddEntry(inList, "WP50", "SSIW", "WP5", "Wordperfect 5");
			AddEntry(inList, "ZIP ", "ZIP ", "ZIP", "Zip Archive");

			// -- begin UniFormat '97 Web Private Types --

			// web images
			AddEntry(inList, "PICT", "----", "PCT", "Generic PICT");
			AddEntry(inList, "JPEG", "----", "JPG", "Generic JPEG");
			AddEntry(inList, "GIFf", "----", "GIF", "Generic GIF");
			AddEntry(inList, "PNGf", "----", "PNG", "Generic PNG");
			AddEntry(inList, "BMP ", "----", "BMP", "Generic BMP");
			AddEntry(inList, "TIFF", "----", "TIF", "Generic TIFF");
			AddEntry(inList, "EPSF", "----", "EPS", "Generic EPS");

			// web documents
			AddEntry(inList, "MooV", "----", "MOV", "Generic Movie");
			AddEntry(inList, "TEXT", "----", "TXT", "Generic Text");
			AddEntry(inList, "HTML", "----", "HTM", "Generic HTML");
			AddEntry(inList, "PDF ", "----", "PDF", "Portable Document Format");
			AddEntry(inList, "RTF ", "----", "RTF", "Rich Text Format");

			// web applications
			AddEntry(inList, "FMP3", "----", "FP3", "FileMaker Pro");
			AddEntry(inList, "XLBN", "----", "XLS", "Excel 1");
			AddEntry(inList, "XLS4", "----", "XLS", "Excel 4");
			AddEntry(inList, "XLS5", "----", "XLS", "Excel 5");
			AddEntry(inList, "XLS8", "----", "XLS", "Excel 98");
			AddEntry(inList, "sLS8", "----", "XLS", "Excel 98 Template");
			AddEntry(inList, "SLD3", "----", "PPT", "Power Point 3");
			AddEntry(inList, "SLD8", "----", "PPT", "Power Point 98");
			AddEntry(inList, "PPOT", "----", "PPT", "Power Point 98 Template");
			AddEntry(inList, "XDOC", "----", "QXD", "Quark Xpress (all versions)");
			AddEntry(inList, "W6BN", "----", "DOC", "Microsoft Word 6");
			AddEntry(inList, "W8BN", "----", "DOC", "Microsoft Word 98");
			AddEntry(inList, "WDBN", "----", "DOC", "Microsoft Word 3/4/5");
			AddEntry(inList, "WTBN", "----", "DOT", "Microsoft Word Template");
			AddEntry(inList, "8BIM", "----", "PSD", "Photoshop 3");
			AddEntry(inList, "8BPS", "----", "PSD", "Photoshop 3 (calques)");

			// -- end UniFormat '97 Web Private Types --

			// -- begin common Window's Extensions --

			AddEntry(inList, "----", "BOBO", "CWK", "Claris Works");
			AddEntry(inList, "----", "FMP3", "FP3", "FileMaker Pro");
			// ms
			AddEntry(inList, "----", "XCEL", "XLS", "Excel");
			AddEntry(inList, "----", "PPT3", "PPT", "Power Point");
			AddEntry(inList, "----", "XPR3", "QXD", "Quark Xpress");
			AddEntry(inList, "----", "MSWD", "DOC", "Microsoft Word");
			// adobe
			AddEntry(inList, "----", "8BIM", "PSD", "Photoshop Document");

			// -- end common Window's Extensions --

			return inList;
		}

		/// <summary>
		/// Appends one row. Insertion order is the search order used by InferFileTypeHW.
		/// </summary>
		private static void AddEntry(ArrayList inList, string inType, string inCreator, string inXt, string inDesc)
		{
			FileTypeEntry entry = new FileTypeEntry();
			entry.type = SuperStream.StringToOSType(inType);
			entry.creator = SuperStream.StringToOSType(inCreator);
			entry.xt = inXt;
			entry.desc = inDesc;
			inList.Add(entry);
		}

	}
}
