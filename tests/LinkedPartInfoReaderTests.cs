/*
 * Tests LinkedPartInfoReader against small XAML graphic and linked part files written into a
 * temporary folder, which the constructor creates and Dispose deletes with everything in it. The
 * Part helper builds each linked part's markup, and the tests nest these strings inside each other
 * to make parts that hold other parts. Three cases are checked: top-level listing with every
 * metadata field, nested-part detection, and the mapping of a missing or malformed file to
 * LinkedPartException.
 */
using System;
using System.IO;
using Xunit;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Tests
{
    /// <summary>
    /// The reading of linked part information from graphic and linked part files, behind the
    /// query's top-level and nested part listings.
    /// </summary>
    public class LinkedPartInfoReaderTests : IDisposable
    {
        /// <summary>
        /// A fixed id, so the first part's LinkedPartId can be compared with a known value; the
        /// other parts get random ids.
        /// </summary>
        private static readonly Guid PumpId = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) makes the folder name unique to each
        /// test class instance.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "lpi-" + Guid.NewGuid().ToString("N"));

        public LinkedPartInfoReaderTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ReadTopLevelLinkedParts_GivesPlacedPartsOnly_WithEveryField()
        {
            // Valve sits inside Pump, so its absence from the expected list shows that nested
            // parts are left out of the top-level listing.
            string nested = Part("Valve", Guid.NewGuid(), string.Empty);
            string graphic = this.Write("Graphic.edf",
                "<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:g=\"" + Ns + "\">"
                + Part("Pump", PumpId, nested) + Part("Tank", Guid.NewGuid(), string.Empty) + "</Canvas>");

            var parts = LinkedPartInfoReader.ReadTopLevelLinkedParts(graphic);

            // The names are compared as an ordered array, so the parts must come back in document
            // order.
            Assert.Equal(new[] { "Pump", "Tank" }, parts.ConvertAll(part => part.Name).ToArray());
            var pump = parts[0];
            Assert.Equal(PumpId, pump.LinkedPartId);
            // The dates are expected back exactly as the text that Part writes for every part.
            Assert.Equal("01/02/2026 08:00:00", pump.CreationDateTime);
            Assert.Equal("03/04/2026 10:20:30", pump.LastModifiedDateTime);
            // These four values are the fixed FileFormatRev, OriginalWidth, OriginalHeight and
            // Magnification attributes that Part writes.
            Assert.Equal(7, pump.FileFormatRev);
            Assert.Equal(120, pump.OriginalWidth);
            Assert.Equal(80, pump.OriginalHeight);
            Assert.Equal(2, pump.Magnification);
        }

        [Fact]
        public void IsNestedLinkedPart_TrueOnlyForPartHoldingAnother()
        {
            // isRoot is true because in an .lpt file the group itself is the root element and must
            // declare the g prefix.
            string holder = this.Write("Holder.lpt", Part("Holder", Guid.NewGuid(), Part("Valve", Guid.NewGuid(), string.Empty), true));
            string plain = this.Write("Plain.lpt", Part("Plain", Guid.NewGuid(), string.Empty, true));

            Assert.True(LinkedPartInfoReader.IsNestedLinkedPart(holder));
            Assert.False(LinkedPartInfoReader.IsNestedLinkedPart(plain));
        }

        [Fact]
        public void UnreadableFile_GivesLinkedPartException()
        {
            string missing = Path.Combine(this.folder, "Missing.edf");
            // The root element is never closed, so the XAML cannot be parsed.
            string broken = this.Write("Broken.lpt", "<g:GroupComponent xmlns:g=\"" + Ns + "\">");

            // Neither the missing file nor the malformed one may surface as a raw IO or XML
            // exception.
            Assert.Throws<LinkedPartException>(() => LinkedPartInfoReader.ReadTopLevelLinkedParts(missing));
            Assert.Throws<LinkedPartException>(() => LinkedPartInfoReader.IsNestedLinkedPart(broken));
        }

        /// <summary>
        /// Taken from the reader's own constant, so the test markup and the reader use the same
        /// namespace.
        /// </summary>
        private static string Ns
        {
            get { return LinkedPartInfoReader.LinkedPartNamespaceURI; }
        }

        /// <summary>
        /// A linked part as the graphic builder writes it: a group whose information element
        /// carries the part's metadata, followed by its content.
        /// </summary>
        private static string Part(string name, Guid id, string content, bool isRoot = false)
        {
            // The g prefix is declared only on a root part; a nested part relies on the
            // declaration of its enclosing Canvas or group. The nested content goes between the
            // information element and the trailing Rectangle.
            return "<g:GroupComponent" + (isRoot ? " xmlns:g=\"" + Ns + "\"" : string.Empty) + ">"
                + "<g:GroupComponent.Information><g:LinkedPartInformation Name=\"" + name + "\" LinkedPartId=\"" + id
                + "\" CreationDateTime=\"01/02/2026 08:00:00\" LastModifiedDateTime=\"03/04/2026 10:20:30\""
                + " FileFormatRev=\"7\" OriginalWidth=\"120\" OriginalHeight=\"80\" Magnification=\"2\" />"
                + "</g:GroupComponent.Information>" + content + "<Rectangle Width=\"10\" Height=\"10\" /></g:GroupComponent>";
        }

        private string Write(string fileName, string xaml)
        {
            string path = Path.Combine(this.folder, fileName);
            File.WriteAllText(path, xaml);
            return path;
        }
    }
}
