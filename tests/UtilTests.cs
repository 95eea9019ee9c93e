/*
 * Tests Util.Exists, which searches a folder tree for an .lpt file by name, and
 * Util.ParseDateTime. Each test class instance works in its own temporary root, which CreatePart
 * fills with minimal part files and Dispose removes. One test builds folders about 240 characters
 * deep, so that the file name would pass the path limit and the search must use a shortened
 * pattern.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Tests
{
    /// <summary>
    /// The rules behind finding a linked part by name and behind the update check's dates.
    /// </summary>
    public class UtilTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "lpt-" + Guid.NewGuid().ToString("N"));

        public UtilTests()
        {
            Directory.CreateDirectory(this.root);
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void Exists_FindsPartInSubFolderByNameWithOrWithoutExtension()
        {
            string partPath = this.CreatePart(Path.Combine(this.root, "Pumps", "Small"), "Pump.lpt");
            // A file with the same stem but a different extension. Because found must equal the
            // .lpt path, the .txt file is not taken.
            File.WriteAllText(Path.Combine(this.root, "Pump.txt"), string.Empty);

            string found = string.Empty;
            Assert.True(Util.Exists(this.root, "Pump"));
            Assert.True(Util.Exists(this.root, "Pump.lpt", ref found));
            Assert.Equal(partPath, found);
        }

        [Fact]
        public void Exists_MissingPart_GivesFalseAndLeavesPathAsItWas()
        {
            this.CreatePart(this.root, "Pump.lpt");

            // The ref argument keeps its old value when nothing is found.
            string path = "unchanged";
            Assert.False(Util.Exists(this.root, "Valve", ref path));
            Assert.Equal("unchanged", path);
        }

        [Fact]
        public void Exists_EmptyNameOrMissingFolder_Throws()
        {
            Assert.Throws<ArgumentException>(() => Util.Exists(this.root, string.Empty));
            // An empty name gives ArgumentException. A root folder that does not exist gives
            // LinkedPartException instead.
            Assert.Throws<LinkedPartException>(() => Util.Exists(Path.Combine(this.root, "missing"), "Pump"));
        }

        [Fact]
        public void Exists_DeepTreePastPathLimit_FindsPartThroughShortenedPattern()
        {
            // The deepest folder is about 240 characters long, so with the part's file name the
            // length passes 259 and the search pattern is cut to a stem, a wildcard and ".lpt".
            string deep = this.root;
            while (deep.Length < 230)
            {
                // Each segment is at most 40 characters, and the -1 leaves room for the separator,
                // so the path never passes 240. For example, at length 200 the next segment has 39
                // characters, making 240. While the loop runs, a segment is never shorter than 10
                // characters.
                deep = Path.Combine(deep, new string('d', Math.Min(40, 240 - deep.Length - 1)));
            }

            Directory.CreateDirectory(deep);
            const string PartName = "LongLinkedPartName_Pump.lpt";
            Assert.True(deep.Length + PartName.Length > 259);
            // A sibling with the same long prefix, which the shortened wildcard pattern may also
            // match. The check on found shows that the exact part is still the one returned.
            this.CreatePart(Path.Combine(this.root, "Parts"), "LongLinkedPartName_Valve.lpt");
            string partPath = this.CreatePart(Path.Combine(this.root, "Parts"), PartName);

            string found = string.Empty;
            Assert.True(Util.Exists(this.root, "LongLinkedPartName_Pump", ref found));
            Assert.Equal(partPath, found);
        }

        [Fact]
        public void ParseDateTime_ReadsDayFirstWhateverTheCulture_AndFallsBackToCurrentCulture()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-US reads dates month first, so getting 3 April from "03/04" shows a day-first
                // parse.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                Assert.Equal(new DateTime(2026, 4, 3, 10, 20, 30), Util.ParseDateTime("03/04/2026 10:20:30"));
                // Read day first, 31 is no valid month, so this only parses through the fallback
                // to the en-US culture, giving 31 December.
                Assert.Equal(new DateTime(2026, 12, 31, 10, 20, 30), Util.ParseDateTime("12/31/2026 10:20:30"));
            }
            finally
            {
                // The culture is restored so that later tests on this thread are not affected.
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        private string CreatePart(string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            File.WriteAllText(path, "<GroupComponent />");
            return path;
        }
    }
}
