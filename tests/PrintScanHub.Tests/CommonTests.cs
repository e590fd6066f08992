using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using PrintScanHub.Common;
using Xunit;

namespace PrintScanHub.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Each property of Properties.Resources reads its key from the resx and gives the text
        /// that its doc comment in Resources.Designer.cs quotes.
        /// </summary>
        [Fact]
        public void EveryResourceKeyGivesTheTextOfItsComment()
        {
            string designer = File.ReadAllText(Path.Combine(RepoRoot(), "004_PrintScanHub", "src", "Properties", "Resources.Designer.cs"));
            MatchCollection entries = Regex.Matches(designer,
                @"similar to (.*?)\.\r?\n\s*/// </summary>\s*public static string (\w+) ", RegexOptions.Singleline);

            Assert.Equal(317, entries.Count);
            foreach (Match entry in entries)
            {
                string expected = WebUtility.HtmlDecode(Regex.Replace(entry.Groups[1].Value, @"\r?\n[ \t]*///", "\n"));
                PropertyInfo property = typeof(PrintScanHub.Properties.Resources).GetProperty(entry.Groups[2].Value);
                Assert.Equal(expected, (string)property.GetValue(null));
            }
        }

        /// <summary>
        /// The package's values come from the file installed beside the program; a name it does
        /// not hold is reported and leaves the value as it was.
        /// </summary>
        [Fact]
        public void VariablePointForPackageReadsItsFile()
        {
            string feature = string.Empty;
            string url = string.Empty;
            string missing = "kept";

            Assert.Equal(VariablePointForPackage.ERROR_STATE.NONE, VariablePointForPackage.GetValue("VP_CloudServiceHubFeature", ref feature, null));
            Assert.Equal(VariablePointForPackage.ERROR_STATE.NONE, VariablePointForPackage.GetValue("VP_ImportantNoticeDistributionServerURL", ref url));
            Assert.Equal(VariablePointForPackage.ERROR_STATE.VALUE_NOT_FOUND, VariablePointForPackage.GetValue("VP_NoSuchValue", ref missing, null));

            Assert.Equal(Convert.ToString(true), feature);
            Assert.StartsWith("http://127.0.0.1:", url);
            Assert.Equal("kept", missing);
        }

        private static string RepoRoot()
        {
            DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "PrintScanHub.sln")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }
}
