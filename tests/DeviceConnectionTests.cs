/*
 * Reads and writes device cells through the Page DLL calls, with a connection that each test opens
 * on a text file of semicolon-separated cell lines written into a fresh folder. OpenDevice writes
 * one number cell and one list cell, opens the connection and checks that the error code is 0.
 * Every test calls it first. The tests then check the pages that read builds, the file text after
 * write, the error raised for an unknown cell, and the raw DLL calls.
 */
using System.IO;
using System.Text;
using PageTypeDefinition;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Page.read and Page.write through DeviceConnection.dll, here the stand-in of stubs/, on a
    /// cell file the test writes.
    /// </summary>
    public class DeviceConnectionTests
    {
        private static string OpenDevice()
        {
            string file = Path.Combine(TestFiles.NewFolder(), "device.txt");
            byte[] list = Encoding.ASCII.GetBytes("B;2;1;00;01;Mode;2;Off_On;1;\n");
            // Encoding.ASCII cannot produce bytes above 0x7F, so the underscore is replaced by
            // 0xA2 after encoding. The read test expects the text to split there into "Off" and
            // "On".
            list[System.Array.IndexOf(list, (byte)'_')] = 0xA2;
            using (FileStream stream = File.Create(file))
            {
                byte[] nummer = Encoding.ASCII.GetBytes("8;3;1;01;00;Max power;0;500;25;kW;\n");
                stream.Write(nummer, 0, nummer.Length);
                stream.Write(list, 0, list.Length);
            }
            int error = -1;
            // The error code starts at -1 so that the assert shows the call really set it.
            Page.DLL_InitConnection(ref error, 0, 0, file, 2400, 0, 0);
            Assert.Equal(0, error);
            return file;
        }

        [Fact]
        public void ReadBuildsThePagesOfTheCells()
        {
            OpenDevice();
            // read(1, 0) is expected to give the first line written and read(0, 1) the second.
            nummer_pagetyp nummer = Assert.IsType<nummer_pagetyp>(Page.read(1, 0));
            Assert.Equal("Max power", nummer.Identifier);
            Assert.Equal(Page.EnumLockLevel.Service, nummer.LockLevel);
            Assert.Equal(500, nummer.UpperLimit);
            Assert.Equal(25, nummer.Value);
            Assert.Equal("kW", nummer.Unit);

            list_pagetyp list = Assert.IsType<list_pagetyp>(Page.read(0, 1));
            Assert.Equal(new[] { "Off", "On" }, list.IdentifierList);
            Assert.Equal(1, list.Value);
        }

        [Fact]
        public void WriteOfAChangedValueReadsBackTheNewValue()
        {
            string file = OpenDevice();
            nummer_pagetyp nummer = (nummer_pagetyp)Page.read(1, 0);
            nummer.Value = 40;
            nummer_pagetyp written = Assert.IsType<nummer_pagetyp>(nummer.write());
            Assert.Equal(40, written.Value);
            // Writing replaces the value field of the cell line in the file, here 25 with 40, and
            // gives back the page read again.
            Assert.Contains("8;3;1;01;00;Max power;0;500;40;kW;", File.ReadAllText(file));
            nummer.Value = 41;
            byte[] answer = null;
            // The overload with a byte array returns the device answer, which starts with the
            // updated cell line.
            nummer.write(ref answer);
            Assert.StartsWith("8;3;1;01;00;Max power;0;500;41;kW;", Encoding.ASCII.GetString(answer));

            Assert.Equal(0, Assert.IsType<list_pagetyp>(Page.write(0, 1, Encoding.ASCII.GetBytes("0;"))).Value);
        }

        [Fact]
        public void UnknownCellThrowsTheDeviceError()
        {
            OpenDevice();
            // A cell that is not in the file surfaces as InvalidOperationException, whose message
            // ends with the DLL error text and code.
            System.InvalidOperationException error = Assert.Throws<System.InvalidOperationException>(() => Page.read(9, 9));
            Assert.Equal("DeviceConnection.dll : No answer received from the device, command wasn't executed. (13007)", error.Message);
            Assert.Throws<System.InvalidOperationException>(() => Page.write(9, 9, Encoding.ASCII.GetBytes("1;")));

            int code = 0;
            Page.DLL_InitConnection(ref code, 0, 0, "/no/such/device.txt", 2400, 0, 0);
            // Opening a file that does not exist gives the code 13001.
            Assert.Equal(13001, code);
        }

        [Fact]
        public void ChannelReadsAndRawFramesGoThroughTheDllCalls()
        {
            OpenDevice();
            int error = -1;
            byte[] answer = new byte[256];
            Page.DLL_LLRead(ref error, answer, 0, 0, 1, 0);
            Assert.Equal(0, error);
            Assert.StartsWith("8;3;1;01;00;Max power;", Encoding.ASCII.GetString(answer));

            int length = 0;
            Page.DLL_HLFunction(ref error, ref length, answer, new byte[] { 0x10, 0x5B }, 2);
            // The raw frame gets no answer, and the same code and text can then be read through
            // getLastErrorMessage.
            Assert.Equal(13007, error);
            byte[] message = new byte[256];
            Page.DLL_getLastErrorMessage(message);
            Assert.StartsWith("No answer", Encoding.ASCII.GetString(message));

            byte[] date = new byte[4];
            Page.DLL_getDateInMBusTypeF(date, 2024, 3, 5, 14, 30);
            // The minute and the hour come first. The third byte holds day 5 in its low bits, and
            // the fourth byte holds month 3 in its low nibble, with year bits above it, in the
            // M-Bus type F layout.
            Assert.Equal(new byte[] { 30, 14, 0x05, 0x33 }, date);
        }
    }
}
