/*
 * Covers the PriroRio helpers. XMLSerializer is checked for FirmwareSettings round trips through
 * files, strings and streams and for its error text from LastErrorStatic. Deep.Copy, BitmapHelper
 * drawing and 1-bit conversion are checked too, the bitmaps by counting dark pixels. The remaining
 * tests cover the typed DataBindings.Add extension, the version folder that VelnefenSt-style file
 * lookups pick, and small string and language helpers. LoadSettings reads the sample project file
 * directly as FirmwareSettings, and AssertSameSettings compares the identifying fields while
 * requiring a distinct instance.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using PageTypeDefinition;
using PriroRio;
using Xunit;

namespace Tests
{
    public class PriroRioTests
    {
        private static FirmwareSettings LoadSettings()
        {
            return (FirmwareSettings)XMLSerializer.loadObject(TestFiles.Project(1), typeof(FirmwareSettings), null);
        }

        private static void AssertSameSettings(FirmwareSettings expected, FirmwareSettings actual)
        {
            // A round trip must produce a new object, not hand back the same reference.
            Assert.NotSame(expected, actual);
            Assert.Equal(expected.DeviceName, actual.DeviceName);
            Assert.Equal(expected.FirmwareVersion, actual.FirmwareVersion);
            Assert.Equal(expected.FileMatrix, actual.FileMatrix);
            Assert.Equal(expected.ClassMappingTable, actual.ClassMappingTable);
        }

        [Fact]
        public void ObjectSavedToAFileLoadsBackEqual()
        {
            FirmwareSettings settings = LoadSettings();
            Assert.Equal(new Version(1, 4, 0), settings.FirmwareVersion);
            Assert.Equal("nummer_pagetyp", settings.ClassMappingTable["nummer_typ"]);

            string file = Path.Combine(TestFiles.NewFolder(), "saved.xml");
            Assert.True(XMLSerializer.saveObject(file, settings, typeof(FirmwareSettings), null));
            AssertSameSettings(settings, (FirmwareSettings)XMLSerializer.loadObject(file, typeof(FirmwareSettings), null));
            Assert.Equal("FirmwareSettings", XMLSerializer.getTypeName(file));
            // Deep.Copy must also give a separate but equal object.
            AssertSameSettings(settings, Deep.Copy(settings, null));

            // A default FirmwareSettings saves without error and reads back with a null
            // FirmwareVersion; the error text serves as the failure message.
            Assert.True(XMLSerializer.saveObject(file, new FirmwareSettings(), typeof(FirmwareSettings), null), XMLSerializer.LastErrorStatic());
            Assert.Null(((FirmwareSettings)XMLSerializer.loadObject(file, typeof(FirmwareSettings), null)).FirmwareVersion);
        }

        [Fact]
        public void MissingOrBrokenXmlGivesNullAndTheError()
        {
            Assert.Null(XMLSerializer.loadObject("/no/such/file.xml", typeof(FirmwareSettings), null));
            Assert.Equal("File missing: /no/such/file.xml", XMLSerializer.LastErrorStatic());

            Assert.Null(XMLSerializer.DeSerializeFromXml<FirmwareSettings>("", null));
            Assert.Equal("XML is empty - can't deserialize!", XMLSerializer.LastErrorStatic());

            // The root element is never closed, and the parser exception's type name appears in
            // the error text.
            Assert.Null(XMLSerializer.ObjectFromXML<FirmwareSettings>(typeof(FirmwareSettings), "<FirmwareSettings>", null));
            Assert.Contains("XmlException", XMLSerializer.LastErrorStatic());

            Assert.Equal("", XMLSerializer.getTypeName("/no/such/file.xml"));
            // For a root element that does not match the type, loadFromStream throws rather than
            // returning null.
            Assert.Throws<InvalidOperationException>(() => XMLSerializer.loadFromStream(StringHelper.GenerateStreamFromString("<Other/>"), typeof(FirmwareSettings)));
            // Without an AssemblyQualifiedName attribute, no type is found.
            Assert.Null(XMLSerializer.getTypeFromXML("<FirmwareSettings/>"));

            // Renaming one mapping key to another that already exists duplicates a key, and
            // deserializing reports an ArgumentException.
            string duplicateKey = File.ReadAllText(TestFiles.Project(1)).Replace("<string>float_typ</string>", "<string>info_typ</string>");
            Assert.Null(XMLSerializer.DeSerializeFromXml<FirmwareSettings>(duplicateKey, null));
            Assert.Contains("ArgumentException", XMLSerializer.LastErrorStatic());
        }

        [Fact]
        public void XmlTextAndStreamsCarryTheObject()
        {
            FirmwareSettings settings = LoadSettings();
            System.Text.Encoding encoding;
            string xml = XMLSerializer.SerializeToXml(settings, null, out encoding);
            // Code page 1200 is UTF-16 little endian, the encoding reported for the XML text.
            Assert.Equal(1200, encoding.CodePage);
            AssertSameSettings(settings, XMLSerializer.DeSerializeFromXml<FirmwareSettings>(xml, null));
            AssertSameSettings(settings, XMLSerializer.ObjectFromXML<FirmwareSettings>(typeof(FirmwareSettings), xml, null));

            MemoryStream stream = new MemoryStream();
            Assert.True(XMLSerializer.saveToStream(stream, settings, typeof(FirmwareSettings), null));
            // Rewound before reading, because saving leaves the position at the end.
            stream.Position = 0;
            AssertSameSettings(settings, (FirmwareSettings)XMLSerializer.loadFromStream(stream, typeof(FirmwareSettings)));

            string typed = string.Format("<Device AssemblyQualifiedName=\"{0}\"/>", typeof(FirmwareSettings).AssemblyQualifiedName);
            Assert.Equal(typeof(FirmwareSettings), XMLSerializer.getTypeFromXML(typed));
        }

        /// <summary>
        /// Counts the pixels with a brightness below 0.5 inside area, the right and bottom edges
        /// excluded, so the drawing checks need no exact pixel values.
        /// </summary>
        private static int CountDark(Bitmap bitmap, Rectangle area)
        {
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        [Fact]
        public void StringsAreDrawnIntoTheirColumns()
        {
            Bitmap bitmap = BitmapHelper.getEmptyWhiteBitmap(200, 60, 300, 300);
            Assert.Equal(300, bitmap.HorizontalResolution);
            Assert.Equal(0, CountDark(bitmap, new Rectangle(0, 0, 200, 60)));

            using (Font font = new Font(FontFamily.GenericSansSerif, 4))
            {
                // The first string lands in the left half and the second in the right half, both
                // in the top half of the area.
                BitmapHelper.drawStringToBitmap(bitmap, new Rectangle(0, 0, 200, 60), new[] { "AB", "CD" }, new StringFormat(), font, 0);
                Assert.True(0 < CountDark(bitmap, new Rectangle(0, 0, 100, 30)));
                Assert.True(0 < CountDark(bitmap, new Rectangle(100, 0, 100, 30)));
                Assert.Equal(0, CountDark(bitmap, new Rectangle(0, 30, 200, 30)));

                Bitmap rotated = BitmapHelper.getEmptyWhiteBitmap(200, 60, 300, 300);
                // The rotated drawing puts the text in the bottom half instead.
                BitmapHelper.draw180DegreesRotatedStringToBitmap(rotated, new Rectangle(0, 0, 200, 60), new[] { "AB" }, new StringFormat(), font, 0);
                Assert.Equal(0, CountDark(rotated, new Rectangle(0, 0, 200, 30)));
                Assert.True(0 < CountDark(rotated, new Rectangle(0, 30, 200, 30)));
            }

            // The copy changes only the resolution, so the dark pixel count stays the same.
            Bitmap copy = BitmapHelper.copyBitmap(bitmap, 96);
            Assert.Equal(96, copy.HorizontalResolution);
            Assert.Equal(CountDark(bitmap, new Rectangle(0, 0, 200, 60)), CountDark(copy, new Rectangle(0, 0, 200, 60)));
        }

        [Fact]
        public void OneBitConversionKeepsBrightPixelsSet()
        {
            Bitmap bitmap = BitmapHelper.getEmptyWhiteBitmap(20, 10, 96, 96);
            bitmap.SetPixel(3, 4, Color.Black);
            bitmap.SetPixel(5, 4, Color.FromArgb(200, 200, 200));
            // Black stays dark, and the grey of brightness about 0.78 becomes light, so exactly
            // one dark pixel remains.
            Bitmap converted = BitmapHelper.convertToFormat1bppIndexed(bitmap);
            Assert.Equal(PixelFormat.Format1bppIndexed, converted.PixelFormat);
            Assert.Equal(1, CountDark(converted, new Rectangle(0, 0, 20, 10)));
            Assert.True(converted.GetPixel(3, 4).GetBrightness() < 0.5f);

            // A bitmap that is already 1bpp indexed is refused with a plain Exception.
            Assert.Throws<Exception>(() => BitmapHelper.convertToFormat1bppIndexed(converted));
        }

        [Fact]
        public void BoundTextBoxFollowsTheDevice()
        {
            Device_SAP device = new Device_SAP();
            using (Form form = new Form())
            {
                TextBox box = new TextBox();
                form.Controls.Add(box);
                form.Show();
                // The two expressions name the control property and the data member, and the
                // Binding takes their names.
                Binding binding = box.DataBindings.Add<Device_SAP>(device, c => c.Text, o => o.ScratchPad);
                Assert.Equal("Text", binding.PropertyName);
                Assert.Equal("ScratchPad", binding.BindingMemberInfo.BindingField);
                Assert.Equal("SAMPLE COMPANY LTD", box.Text);

                // Mono's simple binding listens for ScratchPadChanged events, not for
                // INotifyPropertyChanged, so the control is read again here.
                device.ScratchPad = "Changed";
                binding.ReadValue();
                Assert.Equal("Changed", box.Text);
                box.Text = "Typed";
                binding.WriteValue();
                Assert.Equal("Typed", device.ScratchPad);

                // An expression that is more than a plain member access is refused.
                Assert.Throws<InvalidOperationException>(() => box.DataBindings.Add<Device_SAP>(device, c => c.Text.Trim(), o => o.ScratchPad));
            }
        }

        [Fact]
        public void VersionFolderIsTheNewestNotAboveTheVersionThatHoldsTheFile()
        {
            string root = TestFiles.NewFolder();
            foreach (string folder in new[] { "1.0", "1_2", "2.0", "notes" })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
                File.WriteAllText(Path.Combine(root, folder, "matrix.c"), "");
            }
            // Folder names with '.' or '_' count as versions, and notes is ignored. For 1.5, the
            // newest version not above it that holds the file is 1_2; once that file is deleted,
            // 1.0 is chosen, and for 0.9 nothing qualifies.
            Assert.Equal(Path.Combine(root, "1_2") + @"\matrix.c", VersionFolderManager.getAppropriateFullyQuailifedFile(root, "matrix.c", new Version(1, 5)));
            File.Delete(Path.Combine(root, "1_2", "matrix.c"));
            Assert.Equal(Path.Combine(root, "1.0") + @"\matrix.c", VersionFolderManager.getAppropriateFullyQuailifedFile(root, "matrix.c", new Version(1, 5)));
            Assert.Null(VersionFolderManager.getAppropriateFullyQuailifedFile(root, "matrix.c", new Version(0, 9)));
        }

        [Fact]
        public void TextHelpers()
        {
            Assert.Equal("cba", StringHelper.invertCharacters("abc"));
            Assert.Equal("Zähler", new StreamReader(StringHelper.GenerateStreamFromString("Zähler")).ReadToEnd());
            // The default and 0x40c give language names in German, and code 1 falls back to the
            // type name.
            Assert.Equal("Deutsch", new LCID().ToString());
            Assert.Equal("Französisch", new LCID(0x40c).ToString());
            Assert.Equal("PriroRio.LCID", new LCID(1).ToString());
            // getString returns an unknown key unchanged and returns null for null.
            Assert.Equal("TXT_UNKNOWN", RalmeVikLanguage.Instance.getString("TXT_UNKNOWN"));
            Assert.Null(RalmeVikLanguage.Instance.getString(null));
        }
    }
}
