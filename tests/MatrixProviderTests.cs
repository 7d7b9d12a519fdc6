/*
 * Loads the sample projects through SolraRoMatrix.loadDevice and checks the resulting RalmeVik:
 * its row and column counts, the class, limits, value and unit of each cell, and how edits to
 * copied project files change the result. Project copies a sample folder and applies text
 * replacements. It asserts that each old text is present, so a changed sample cannot silently
 * leave the copy unedited. The class also acts as an output channel, so one test can read the
 * messages logged while loading. Other tests save the device and read it back through
 * XMLSerializer, and look up cells in sub-pages and the secondary address.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Maintenance;
using PriroRio;
using PageTypeDefinition;
using SolraRoMatrixProvider;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SolraRoMatrix.loadDevice of the sample projects in example/: firmware 1.x through
    /// VelnefenSt, 2.x through VelnefenSt_2.
    /// </summary>
    public class MatrixProviderTests : IOutPutChannel
    {
        /// <summary>
        /// Messages of the events received while attached as a pipe; only the unmapped-type test
        /// attaches this object.
        /// </summary>
        private readonly List<string> Events = new List<string>();

        public void OpenChannel() { }

        public void addEntry(EventData evdEventData) { Events.Add(evdEventData.Message); }

        public void CloseChannel() { }

        /// <summary>
        /// A copy of a sample project in a new folder; each (file, old, new) triple replaces text in
        /// one of its files.
        /// </summary>
        private static string Project(int firmware, params string[] changes)
        {
            // Each call copies into its own folder, so edits made for one test never reach
            // another.
            string folder = TestFiles.NewFolder();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(TestFiles.Project(firmware))))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            // changes must hold whole triples of file name, text to find and replacement text.
            for (int i = 0; i < changes.Length; i += 3)
            {
                string file = Path.Combine(folder, changes[i]);
                string text = File.ReadAllText(file);
                // Fails the test when the sample no longer contains the text, instead of running
                // on an unchanged copy.
                Assert.Contains(changes[i + 1], text);
                File.WriteAllText(file, text.Replace(changes[i + 1], changes[i + 2]));
            }
            // Returns the project file VelnefenSt.xml inside the copy, whichever firmware was
            // copied.
            return Path.Combine(folder, "VelnefenSt.xml");
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void LoadDeviceBuildsThePageMatrix(int firmware)
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(firmware));
            Assert.Equal(2, device.Rows);
            Assert.Equal(2, device.MaxColumns);
            // The matrix holds five pages, and the cell at row 1, column 1 stays empty, as checked
            // below.
            Assert.Equal(5, device.Matrix.Count);

            Assert.Equal("Heat meter", Assert.IsType<info_pagetyp>(device.Cell(0, 0)).Identifier);

            nummer_pagetyp power = Assert.IsType<nummer_pagetyp>(device.Cell(0, 1));
            Assert.Equal("Max power", power.Identifier);
            Assert.Equal(Page.EnumLockLevel.Service, power.LockLevel);
            Assert.Equal(0, power.LowerLimit);
            Assert.Equal(500, power.UpperLimit);
            Assert.Equal(25, power.Value);
            Assert.Equal("kW", power.Unit);

            float_pagetyp flow = Assert.IsType<float_pagetyp>(device.Cell(0, 2));
            Assert.Equal(0.5f, flow.LowerLimit);
            Assert.Equal(12.5f, flow.UpperLimit);
            Assert.Equal(1.5f, flow.Value);
            Assert.Equal("m3/h", flow.Unit);

            list_pagetyp mode = Assert.IsType<list_pagetyp>(device.Cell(1, 0));
            Assert.Equal("Mode", mode.Identifier);
            Assert.Equal(new[] { "Off", "On" }, mode.IdentifierList);
            Assert.Equal(1, mode.Value);

            Assert.Null(device.Cell(1, 1));
            Assert.Equal("Velnefen", Assert.IsType<text_pagetyp>(device.Cell(1, 2)).Value);
        }

        [Fact]
        public void UnitTableKeepsTextNamesAndReadsNumbersInAnyCulture()
        {
            // The first edit gives the power cell a prefix entry, and the second defines that
            // prefix text in units.c. The expected unit is therefore the prefix text, a space and
            // kW.
            string project = Project(1, "units.c", "&PRE_NONE[0], &UNIT_KW[0]", "&PRE_X1000[0], &UNIT_KW[0]",
                                        "units.c", "const unsigned char UNIT_KW", "const unsigned char PRE_X1000[] = \"x1000\\0\";\nconst unsigned char UNIT_KW");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            RalmeVik device;
            try
            {
                // fr-FR uses a comma as its decimal separator, yet the load must still yield all
                // five pages and the float cell's unit.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
                device = SolraRoMatrix.loadDevice(project);
            }
            finally
            {
                // Restored in finally, so a failing load does not leave later tests running under
                // the French culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(5, device.Matrix.Count);
            Assert.Equal("x1000 kW", device.Cell(0, 1).Unit);
            Assert.Equal("m3/h", device.Cell(0, 2).Unit);
        }

        [Fact]
        public void DefinesCascadeAndTextFileListsAreFound()
        {
            // Adds chained defines and uses them as the power cell's upper limit and value:
            // LIM_3000_DATEN is (LIM_0 + LIM_3000) = 0 + 3000 = 3000, and LIM_10 is 10. It also
            // moves the LIST_MODE text list from units.c into texts.c.
            string project = Project(2, "defines.h", "#define LEVEL_SERVICE  3\n",
                                        "#define LEVEL_SERVICE  3\n#define LIM_0 0\n#define LIM_3000  3000\n#define LIM_3000_DATEN  (LIM_0 + LIM_3000)\n#define LIM_1  5\n#define LIM_10  10\n",
                                        "matrix.c", "LIM_POWER_MAX, 25", "LIM_3000_DATEN, LIM_10",
                                        "units.c", "const textlisten_typ LIST_MODE[] = { &TXT_OFF[0], &TXT_ON[0] };", "",
                                        "texts.c", "\nconst unsigned char TXT_NAME", "\nconst textlisten_typ LIST_MODE[] = { &TXT_OFF[0], &TXT_ON[0] };\nconst unsigned char TXT_NAME");
            RalmeVik device = SolraRoMatrix.loadDevice(project);
            nummer_pagetyp power = Assert.IsType<nummer_pagetyp>(device.Cell(0, 1));
            Assert.Equal(3000, power.UpperLimit);
            Assert.Equal(10, power.Value);
            Assert.Equal(new[] { "Off", "On" }, Assert.IsType<list_pagetyp>(device.Cell(1, 0)).IdentifierList);
        }

        [Fact]
        public void CellOfAnUnmappedTypeIsLoggedAndSkipped()
        {
            // Points the empty cell at PAGE_ODD, which is declared with the type odd_typ, and that
            // type has no entry in the class mapping.
            string project = Project(2, "matrix.c", "{&PAGE_NONE}", "{&PAGE_ODD}",
                                        "matrix.c", "const text_typ", "const odd_typ PAGE_ODD = { 0, TXT_INFO };\nconst text_typ");
            EventManager.Instance.addPipe(this);
            RalmeVik device;
            try
            {
                device = SolraRoMatrix.loadDevice(project);
            }
            finally
            {
                EventManager.Instance.removePipe(this);
            }
            Assert.Equal(5, device.Matrix.Count);
            Assert.Null(device.Cell(1, 1));
            // The logged text names the cell as [row|column] and the symbol that was referenced.
            Assert.Contains("Page [1|1] unavailable: PAGE_ODD", Events);
        }

        [Fact]
        public void AnotherDeviceGivesNoMatrix()
        {
            string folder = TestFiles.NewFolder();
            string project = Path.Combine(folder, "Other.xml");
            // Only the device name changes; the firmware settings are still read, but no matrix is
            // built.
            File.WriteAllText(project, File.ReadAllText(TestFiles.Project(2)).Replace("VELNEFEN ST", "OTHER METER"));
            RalmeVik device = SolraRoMatrix.loadDevice(project);
            Assert.Equal("OTHER METER", device.FirmwareSettings.DeviceName);
            Assert.Null(device.Matrix);
        }

        [Fact]
        public void SavedDeviceReadsBack()
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(1));
            // SecondaryAddress points at a page of the matrix, and the read-back copy must give
            // that page's identifier.
            device.SecondaryAddress = device.Cell(0, 1);
            string file = Path.Combine(TestFiles.NewFolder(), "device.xml");
            Assert.True(SolraRoMatrix.saveDevice(file, device));

            // The page types from Page.getAvailablePageTypes are passed along, and the checks
            // below expect concrete nummer_pagetyp and list_pagetyp cells back.
            RalmeVik saved = (RalmeVik)XMLSerializer.loadObject(file, typeof(RalmeVik), Page.getAvailablePageTypes());
            Assert.Equal(device.Rows, saved.Rows);
            Assert.Equal(device.FirmwareSettings.ClassMappingTable, saved.FirmwareSettings.ClassMappingTable);
            Assert.Equal(25, Assert.IsType<nummer_pagetyp>(saved.Cell(0, 1)).Value);
            Assert.Equal(new[] { "Off", "On" }, Assert.IsType<list_pagetyp>(saved.Cell(1, 0)).IdentifierList);
            Assert.Equal("Max power", saved.SecondaryAddress.Identifier);

            // A path below an existing file cannot be created, so saving returns false and leaves
            // a non-empty error text.
            Assert.False(SolraRoMatrix.saveDevice(Path.Combine(file, "no", "folder.xml"), device));
            Assert.NotEqual("", SolraRoMatrix.LastErrorStatic());
        }

        [Fact]
        public void CellFindsSubPagesAndTheSecondaryAddress()
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(2));
            list_pagetyp mode = (list_pagetyp)device.Cell(1, 0);
            info_pagetyp sub = new info_pagetyp { Row = 4, Column = 0, Identifier = "On settings" };
            // Sub list 1 belongs to list value 1, which the sample holds, so Cell finds this page
            // until the value becomes 0.
            mode.SubLists[1].SubPages.Add(sub);
            mode.PageList = new List<Page> { new info_pagetyp { Row = 6, Column = 0 } };
            info_pagetyp nested = new info_pagetyp { Row = 5, Column = 0 };
            // Cell also searches the PageList of a plain page, not only the sub lists of a list
            // page.
            device.Cell(0, 0).PageList = new List<Page> { nested };

            Assert.Same(sub, device.Cell(4, 0));
            Assert.Same(nested, device.Cell(5, 0));
            mode.Value = 0;
            Assert.Null(device.Cell(4, 0));

            int row, column;
            // The loaded sample has no secondary address, so the lookup reports false.
            Assert.False(device.GetMBusSecondaryCell(out row, out column));
            device.SecondaryAddress = device.Cell(0, 2);
            Assert.True(device.GetMBusSecondaryCell(out row, out column));
            Assert.Equal(new[] { 0, 2 }, new[] { row, column });
        }
    }
}
