using System.IO;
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
    }
}
