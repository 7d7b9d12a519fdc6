using System.Collections.Generic;
using System.IO;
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
    public class MatrixProviderTests
    {
        [Theory]
        [InlineData(1, "kW")]
        [InlineData(2, "")]
        public void LoadDeviceBuildsThePageMatrix(int firmware, string powerUnit)
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(firmware));
            Assert.Equal(2, device.Rows);
            Assert.Equal(2, device.MaxColumns);
            Assert.Equal(5, device.Matrix.Count);

            Assert.Equal("Heat meter", Assert.IsType<info_pagetyp>(device.Cell(0, 0)).Identifier);

            nummer_pagetyp power = Assert.IsType<nummer_pagetyp>(device.Cell(0, 1));
            Assert.Equal("Max power", power.Identifier);
            Assert.Equal(Page.EnumLockLevel.Service, power.LockLevel);
            Assert.Equal(0, power.LowerLimit);
            Assert.Equal(500, power.UpperLimit);
            Assert.Equal(25, power.Value);
            Assert.Equal(powerUnit, power.Unit);

            float_pagetyp flow = Assert.IsType<float_pagetyp>(device.Cell(0, 2));
            Assert.Equal(0.5f, flow.LowerLimit);
            Assert.Equal(12.5f, flow.UpperLimit);
            Assert.Equal(1.5f, flow.Value);

            list_pagetyp mode = Assert.IsType<list_pagetyp>(device.Cell(1, 0));
            Assert.Equal("Mode", mode.Identifier);
            Assert.Equal(new[] { "Off", "On" }, mode.IdentifierList);
            Assert.Equal(1, mode.Value);

            Assert.Null(device.Cell(1, 1));
            Assert.Equal("Velnefen", Assert.IsType<text_pagetyp>(device.Cell(1, 2)).Value);
        }

        [Fact]
        public void FirmwareOneUnitsComeFromTheUnitTable()
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(1));
            Assert.Equal("m3/h", device.Cell(0, 2).Unit);
        }

        [Fact]
        public void AnotherDeviceGivesNoMatrix()
        {
            string folder = TestFiles.NewFolder();
            string project = Path.Combine(folder, "Other.xml");
            File.WriteAllText(project, File.ReadAllText(TestFiles.Project(2)).Replace("VELNEFEN ST", "OTHER METER"));
            RalmeVik device = SolraRoMatrix.loadDevice(project);
            Assert.Equal("OTHER METER", device.FirmwareSettings.DeviceName);
            Assert.Null(device.Matrix);
        }

        [Fact]
        public void SavedDeviceReadsBack()
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(1));
            device.SecondaryAddress = device.Cell(0, 1);
            string file = Path.Combine(TestFiles.NewFolder(), "device.xml");
            Assert.True(SolraRoMatrix.saveDevice(file, device));

            RalmeVik saved = (RalmeVik)XMLSerializer.loadObject(file, typeof(RalmeVik), Page.getAvailablePageTypes());
            Assert.Equal(device.Rows, saved.Rows);
            Assert.Equal(device.FirmwareSettings.ClassMappingTable, saved.FirmwareSettings.ClassMappingTable);
            Assert.Equal(25, Assert.IsType<nummer_pagetyp>(saved.Cell(0, 1)).Value);
            Assert.Equal(new[] { "Off", "On" }, Assert.IsType<list_pagetyp>(saved.Cell(1, 0)).IdentifierList);
            Assert.Equal("Max power", saved.SecondaryAddress.Identifier);

            Assert.False(SolraRoMatrix.saveDevice(Path.Combine(file, "no", "folder.xml"), device));
            Assert.NotEqual("", SolraRoMatrix.LastErrorStatic());
        }

        [Fact]
        public void CellFindsSubPagesAndTheSecondaryAddress()
        {
            RalmeVik device = SolraRoMatrix.loadDevice(TestFiles.Project(2));
            list_pagetyp mode = (list_pagetyp)device.Cell(1, 0);
            info_pagetyp sub = new info_pagetyp { Row = 4, Column = 0, Identifier = "On settings" };
            mode.SubLists[1].SubPages.Add(sub);
            info_pagetyp nested = new info_pagetyp { Row = 5, Column = 0 };
            device.Cell(0, 0).PageList = new List<Page> { nested };

            Assert.Same(sub, device.Cell(4, 0));
            Assert.Same(nested, device.Cell(5, 0));
            mode.Value = 0;
            Assert.Null(device.Cell(4, 0));

            int row, column;
            Assert.False(device.GetMBusSecondaryCell(out row, out column));
            device.SecondaryAddress = device.Cell(0, 2);
            Assert.True(device.GetMBusSecondaryCell(out row, out column));
            Assert.Equal(new[] { 0, 2 }, new[] { row, column });
        }
    }
}
