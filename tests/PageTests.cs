/*
 * Exercises the page types built by Page.createObject from device telegrams: which class each
 * leading type code yields, how the fields are read, and how values are clamped, copied, compared
 * and written back by getMBusData. Later tests look up cells and units across page lists. Telegram
 * turns a readable semicolon-separated text into bytes, replacing '|' with the list separator, and
 * Create asserts the class that results. IdentifierEditor is a minimal page control that records
 * the identifier its page pushes. EditorFollowsItsPage uses it to observe that link and the
 * control that Page.Copy creates for the copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using PageControl;
using PageTypeDefinition;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A program's page editor: the identifier the page hands on is kept.
    /// </summary>
    public class IdentifierEditor : pagetyp_control
    {
        /// <summary>
        /// Set only by the constructor that takes a page; after Page.Copy it must refer to the
        /// copy.
        /// </summary>
        public Page Page;
        public string Identifier;

        public IdentifierEditor()
        {
        }

        public IdentifierEditor(Page page)
        {
            Page = page;
        }

        /// <summary>
        /// The page calls this when its identifier changes; getIdentifier is not overridden and
        /// still returns null in the test.
        /// </summary>
        public override void setIdentifier(string value)
        {
            Identifier = value;
        }
    }

    public class PageTests
    {
        /// <summary>
        /// A device telegram; '|' stands for the list separator byte 0xA2.
        /// </summary>
        public static byte[] Telegram(string text)
        {
            // Every '|' becomes 0xA2, and other characters keep their ASCII byte; non-ASCII
            // characters would turn into '?'.
            return Encoding.ASCII.GetBytes(text).Select(b => (byte)'|' == b ? (byte)0xA2 : b).ToArray();
        }

        private static T Create<T>(string text) where T : Page
        {
            // false asks for an ordinary page, as opposed to the layer pages that true requests,
            // and the test fails if the class created differs from T.
            return Assert.IsType<T>(Page.createObject(Telegram(text), false));
        }

        [Fact]
        public void EditorFollowsItsPage()
        {
            nummer_pagetyp page = Create<nummer_pagetyp>("8;3;1;0B;05;Primary address;0;250;5;kW;");
            IdentifierEditor editor = new IdentifierEditor();
            page.Control = editor;
            page.Identifier = "Secondary address";
            Assert.Equal("Secondary address", editor.Identifier);
            Assert.Equal(Color.DeepSkyBlue, editor.arlLockLevelColor[page.Locklevel()]);
            // Both results equal the sum of their two arguments: 200 + 10 = 210 and 50 + 5 = 55.
            Assert.Equal(210, editor.DimensionX(200, 10));
            Assert.Equal(55, editor.DimensionY(50, 5));
            Assert.Null(editor.getIdentifier());

            // The copy is a new object with the same value and unit, and it has a new
            // IdentifierEditor whose Page is the copy.
            nummer_pagetyp copy = Assert.IsType<nummer_pagetyp>(Page.Copy(page, Page.getAvailablePageTypes()));
            Assert.NotSame(page, copy);
            Assert.Equal(5, copy.Value);
            Assert.Equal("kW", copy.Unit);
            Assert.Same(copy, Assert.IsType<IdentifierEditor>(copy.Control).Page);
        }

        [Fact]
        public void TelegramsCreateTheirPageTypes()
        {
            info_pagetyp info = Create<info_pagetyp>("1;0;0;00;00;Heat meter;");
            Assert.Equal("Heat meter", info.Identifier);

            // In "3;2;1;0A;1F;…", 0A is read as column 10 and 1F as row 31, followed by the
            // identifier, the lower limit, the upper limit and the value. A blank inside a hex
            // field is ignored, so "0 B" reads as 11.
            index_pagetyp index = Create<index_pagetyp>("3;2;1;0A;1F;Index;0;9;4;");
            Assert.Equal(new[] { 10, 31, 0, 9, 4 }, new[] { index.Column, index.Row, index.LowerLimit, index.UpperLimit, index.Value });
            Assert.Equal(11, Create<index_pagetyp>("3;2;1;0 B;1F;Index;0;9;4;").Column);
            Assert.Equal(Page.EnumLockLevel.Program, index.LockLevel);
            Assert.Equal(1, index.CurrentLocklevel);

            // The reading 12.050 keeps its three decimals in getMBusData, and the following field
            // 5.5 appears in HighResolutionRest with a blank in place of the point.
            counter_pagetyp counter = Create<counter_pagetyp>("4;3;1;01;02;Energy;12.050;5.5;kWh;");
            Assert.Equal("12.050;", counter.getMBusData());
            Assert.Equal("5 5", counter.HighResolutionRest);
            Assert.Equal("kWh", counter.Unit);

            byte[] percent = Telegram("8;3;1;0B;05;Share;0;100;5;_/o;");
            // The byte is patched in the raw bytes, because Telegram maps only '|'; with it, the
            // unit reads as "%".
            percent[Array.IndexOf(percent, (byte)'_')] = 0xB0;
            Assert.Equal("%", Assert.IsType<nummer_pagetyp>(Page.createObject(percent, false)).Unit);

            Assert.Equal(new DateTime(2024, 3, 5), Create<datum_pagetyp>("5;1;1;02;00;Date;05.03.24;00;").Value);
            // The last field does not affect the date: 00 and 5 give the same Value.
            Assert.Equal(new DateTime(2024, 3, 5), Create<datum_pagetyp>("5;1;1;02;00;Date;05.03.24;5;").Value);

            float_pagetyp flow = Create<float_pagetyp>("6;4;1;03;00;Flow;0.5;12.5;15;m3/h;");
            // A value of 15 above the upper limit of 12.5 raises UpperLimit to 15, while setting
            // Value later is clamped instead.
            Assert.Equal(new[] { 0.5f, 15f, 15f }, new[] { flow.LowerLimit, flow.UpperLimit, flow.Value });
            Assert.Equal("m3/h", flow.Unit);

            Assert.Equal("12:34", Create<zeit_pagetyp>("9;1;1;04;00;Time;12:34;00;").Value.ToString("HH:mm"));
            Assert.Equal("Velnefen", Create<text_pagetyp>("A;1;1;05;00;Name;Velnefen;").Value);

            // After the identifier come the entry count, the '|'-separated entries and the value.
            // "K W h" is fixed to kWh, and value 7 ends up as 2, the last index.
            list_pagetyp list = Create<list_pagetyp>("B;2;1;06;00;Mode;2;Off|On|K W h;7;");
            Assert.Equal(new[] { "Off", "On", "kWh" }, list.IdentifierList);
            Assert.Equal(2, list.Value);
        }

        [Fact]
        public void UnknownOrShortTelegramsGiveNull()
        {
            // Type codes 0 and Z both give null, and the error text is checked after Z.
            Assert.Null(Page.createObject(Telegram("0;0;0;00;00;Sub;"), false));
            Assert.Null(Page.createObject(Telegram("Z;0;0;00;00;Odd;"), false));
            Assert.Equal("Page.createObject : unknown page type\n", Page.LastError);
            // The telegram ends after the row field, so the parameters are too few.
            Assert.Null(Page.createObject(Telegram("8;3;1;0B;05;"), false));
            Assert.Contains("Zu wenige Parameter", Page.LastError);
            // With true, a type 8 telegram cannot become a layer page, and the error text gives
            // the type code as a hex byte.
            Assert.Null(Page.createObject(Telegram("8;3;1;0B;05;Primary address;0;250;5;kW;"), true));
            Assert.StartsWith("Page.createObject : can not create a layer page instance for page type 0x38", Page.LastError);
            // A list telegram without its value field is refused inside list_pagetyp.
            Assert.Null(Page.createObject(Telegram("B;2;1;06;00;Mode;2;Off|On;"), false));
            Assert.Contains("list_pagetyp: Zu wenige Parameter", Page.LastError);
        }

        [Fact]
        public void LayerPagesComeFromListsAndIndexPages()
        {
            // With true, a list telegram yields a layer page whose layers are the list entries,
            // and value 1 selects the second entry, Modbus.
            layer_pagetyp layer = Assert.IsType<layer_pagetyp>(Page.createObject(Telegram("B;2;1;06;00;Channel;2;M-Bus|Modbus;1;"), true));
            Assert.Equal(new[] { "M-Bus", "Modbus" }, layer.LayerList);
            Assert.Equal(2, layer.Layers);
            Assert.Equal("Modbus", layer.LayerIdentifier);
            Assert.Equal(0, layer.getActiveChannelIndex("M-Bus"));
            Assert.Equal(-1, layer.getActiveChannelIndex("BACnet"));

            // An index telegram also takes '|'-separated names as layers, but its value 1 selects
            // the third name, BACnet.
            layer = Assert.IsType<layer_pagetyp>(Page.createObject(Telegram("3;2;1;06;00;Channel;2;M-Bus|Modbus|BACnet;1;"), true));
            Assert.Equal(new[] { "M-Bus", "Modbus", "BACnet" }, layer.LayerList);
            Assert.Equal("BACnet", layer.LayerIdentifier);
            Assert.Equal(new object[] { "Channel", 6, Page.EnumLockLevel.Program }, new object[] { layer.Identifier, layer.Column, layer.LockLevel });
            Assert.Equal(layer.LayerList, new layer_pagetyp(layer).LayerList);

            // From an index page with limits 0..3 and value 1, the layer page shifts all three by
            // one to 1, 4 and 2. It has 4 layers, and IndexZeroBased gives back 1.
            layer_pagetyp counted = new layer_pagetyp(Create<index_pagetyp>("3;2;1;0A;1F;Channels;0;3;1;"));
            Assert.Equal(new[] { 1, 4, 2 }, new[] { counted.LowerLimit, counted.UpperLimit, counted.Value });
            Assert.Equal(4, counted.Layers);
            Assert.Equal(1, counted.IndexZeroBased);
            // 5 lies outside the 0..3 range, and Value stays 2.
            counted.IndexZeroBased = 5;
            Assert.Equal(2, counted.Value);
        }

        [Fact]
        public void IndexValuesStayWithinTheLimits()
        {
            index_pagetyp index = Create<index_pagetyp>("3;2;1;0A;1F;Index;0;9;4;");
            // A value above the upper limit of 9 is clamped to 9.
            index.Value = 12;
            Assert.Equal(9, index.Value);
            // Raising LowerLimit above the current value pulls the value up to 11.
            index.LowerLimit = 11;
            Assert.Equal(11, index.Value);
            index.LowerLimit = 0;
            // FromString drops the sign and the unit, so "-7 kW" gives 7.
            Assert.Equal(7, index.FromString("-7 kW"));
            Assert.True(index.isValid("5"));
            Assert.False(index.isValid("15"));
            // With LowerLimit back at 0, the value of 11 comes out as the upper limit of 9.
            Assert.Equal("9;", index.getMBusData());

            float_pagetyp flow = Create<float_pagetyp>("6;4;1;03;00;Flow;0.5;12.5;1.5;m3/h;");
            flow.Value = 20;
            Assert.Equal(12.5f, flow.Value);
            // A comma works as the decimal separator, and text that is not a number returns the
            // fallback argument.
            Assert.Equal(1.5f, flow.FromString("1,5 kW", 0));
            Assert.Equal(7f, flow.FromString("overflow", 7));
            Assert.Equal(7f, flow.FromString("none", 7));
            flow.Value = 0.25f;
            // 0.25 lies below the lower limit of 0.5, so 0.5 is written.
            Assert.Equal("0.5;", flow.getMBusData());
        }

        [Fact]
        public void CounterReadingsParseAndFormat()
        {
            uint a, b;
            // Keeps the last seven digits before the separator and the first three after it:
            // 123456789.1234 gives 3456789 and 123.
            Assert.True(counter_pagetyp.TryParse("123456789.1234", out a, out b));
            Assert.Equal(3456789u, a);
            Assert.Equal(123u, b);
            Assert.True(counter_pagetyp.TryParse("12,5", out a, out b));
            Assert.Equal(new[] { 12u, 5u }, new[] { a, b });
            Assert.False(counter_pagetyp.TryParse(null, out a, out b));

            counter_pagetyp counter = new counter_pagetyp { MeterReading = "1.050" };
            // Counts the decimals of the reading, so 1.050 has 3.
            Assert.Equal(3u, counter.AfterPointDigits);
            Assert.Equal("1.050;", counter.getMBusData());
            Assert.Equal("", counter.Format(""));
            // A four-decimal reading of 1.2345 is written with three decimals as 1.234.
            counter.MeterReading = "1.2345";
            Assert.Equal("1.234;", counter.getMBusData());
        }

        [Fact]
        public void ValuesAreTakenCopiedAndCompared()
        {
            nummer_pagetyp nummer = Create<nummer_pagetyp>("8;3;1;0B;05;Primary address;0;250;5;kW;");
            nummer_pagetyp other = Create<nummer_pagetyp>("8;3;1;0B;06;Primary address;0;250;17;kW;");
            index_pagetyp index = Create<index_pagetyp>("3;2;1;0A;1F;Index;0;99;17;");
            Assert.False(nummer.hasSameValue(other));
            // takeValueFrom refuses a page of another class, while copyValueFrom takes 17 from
            // another nummer page; after that the value also matches the index page holding 17.
            Assert.False(nummer.takeValueFrom(index));
            Assert.True(nummer.copyValueFrom(other));
            Assert.Equal(17, nummer.Value);
            Assert.True(nummer.hasSameValue(index));

            list_pagetyp list = Create<list_pagetyp>("B;2;1;06;00;Mode;2;Off|On;0;");
            list_pagetyp longer = Create<list_pagetyp>("B;2;1;06;00;Mode;2;Off|On|Auto;2;");
            // copyValueFrom fails between lists of different length, while takeValueFrom accepts
            // value 2 from the three-entry list.
            Assert.False(list.copyValueFrom(longer));
            Assert.True(list.takeValueFrom(longer));
            Assert.Equal(2, list.Value);
            Assert.True(list.hasSameValue(longer));
            Assert.Equal(1, list.getListIndex("On"));
            // getListIndex is case-sensitive and gives -1 when no entry matches.
            Assert.Equal(-1, list.getListIndex("on"));
            Assert.Equal("2;", list.getMBusData());
            // Assert.Throws matches the exact type, so the setter throws a plain Exception.
            Assert.Throws<Exception>(() => list.Value = 3);

            Assert.Equal("05.03.24;", Create<datum_pagetyp>("5;1;1;02;00;Date;05.03.24;00;").getMBusData());
            Assert.Equal("07:05;", Create<zeit_pagetyp>("9;1;1;04;00;Time;07:05;00;").getMBusData());
            // A text page writes nothing back.
            Assert.Equal("", Create<text_pagetyp>("A;1;1;05;00;Name;Velnefen;").getMBusData());
        }

        [Fact]
        public void LockLevelsMapAndCycle()
        {
            info_pagetyp info = new info_pagetyp();
            // The numeric level 4 maps to User and reads back as 4, and 9 maps to ReadOnly.
            // incermentLockLevel steps Program to Service and User to ReadOnly.
            info.Locklevel(4);
            Assert.Equal(Page.EnumLockLevel.User, info.LockLevel);
            Assert.Equal(4, info.Locklevel());
            info.Locklevel(9);
            Assert.Equal(Page.EnumLockLevel.ReadOnly, info.LockLevel);
            Assert.Equal(Page.EnumLockLevel.Service, Page.incermentLockLevel(Page.EnumLockLevel.Program));
            Assert.Equal(Page.EnumLockLevel.ReadOnly, Page.incermentLockLevel(Page.EnumLockLevel.User));
        }

        [Fact]
        public void ReferencesAndUnitTextsAreParsed()
        {
            int first, second;
            // Reference accepts only the bracketed form [a/b], and SubString reads {a,b}.
            Assert.True(Page.Reference("[3/7]", out first, out second));
            Assert.Equal(new[] { 3, 7 }, new[] { first, second });
            Assert.False(Page.Reference("[3]", out first, out second));
            Assert.False(Page.Reference("3,7", out first, out second));
            Assert.True(Page.SubString("{2,3}", out first, out second));
            Assert.Equal(new[] { 2, 3 }, new[] { first, second });

            // FixUnit joins spaced letters into kWh and maps "m 3" and "? C" to the superscript
            // and degree forms.
            Assert.Equal("12.5 kWh", Page.FixUnit("12.5 K W h"));
            Assert.Equal("m³/h", Page.FixUnit("m 3/h"));
            Assert.Equal("°C", Page.FixUnit("? C"));
        }

        [Fact]
        public void CellsAreFoundInTheSelectedSubList()
        {
            list_pagetyp list = Create<list_pagetyp>("B;2;1;00;00;Mode;2;Off|On;0;");
            info_pagetyp sub = Create<info_pagetyp>("1;0;0;00;05;Sub page;");
            // The page sits in sub list 1 with layer 2, so it is found only while the list value
            // is 1 and the layer argument is -1 or 2.
            sub.Layer = 2;
            list.SubLists[1].SubPages.Add(sub);
            List<Page> pages = new List<Page> { Create<info_pagetyp>("1;0;0;00;01;Top;"), list };
            string error;

            Assert.Null(Page.GetCell(5, 0, -1, pages, out error));
            list.Value = 1;
            // The Point overload takes X as the column and Y as the row.
            Assert.Same(sub, Page.GetCell(new Point(0, 5), -1, pages, out error));
            Assert.Same(sub, Page.GetCell(5, 0, 2, pages, out error));
            Assert.Null(Page.GetCell(5, 0, 1, pages, out error));
            // The error stays empty even when no cell was found.
            Assert.Equal("", error);
        }

        [Fact]
        public void UnitsFollowLinksAndReferences()
        {
            nummer_pagetyp power = Create<nummer_pagetyp>("8;3;1;03;00;Power;0;250;5;kW;");
            list_pagetyp energy = Create<list_pagetyp>("B;2;1;01;00;Energy unit;2;1 0 M W h|K W h;0;");
            nummer_pagetyp linked = Create<nummer_pagetyp>("8;3;1;02;00;Linked;0;250;5;;");
            List<Page> pages = new List<Page> { power, energy, linked };

            Assert.Equal("kW", power.GetUnit(pages));
            // X is the column and Y the row: (1, 0) is the energy list, whose selected entry gives
            // MWh. (3, 0) is the power page, (5, 5) matches nothing, and (2, 0) is the linked page
            // itself, which has no unit.
            linked.MatrixUnitCoordinates = new Point(1, 0);
            Assert.Equal("MWh", linked.GetUnit(pages));
            Assert.Equal("MWh", linked.getLinkedMatrixUnit(pages, 0));
            linked.MatrixUnitCoordinates = new Point(3, 0);
            Assert.Equal("kW", linked.getLinkedMatrixUnit(pages, 0));
            linked.MatrixUnitCoordinates = new Point(5, 5);
            Assert.Equal("", linked.getLinkedMatrixUnit(pages, 0));
            linked.MatrixUnitCoordinates = new Point(2, 0);
            Assert.Equal("", linked.getLinkedMatrixUnit(pages, 0));
            Assert.Equal("", linked.GetUnit(pages));
            linked.MatrixUnitCoordinates = new Point(1, 0);
            // GetPageFunction is static, so it is reset in finally to keep it from reaching other
            // tests.
            Page.GetPageFunction = (row, column, list) => { string error; return Page.GetCell(row, column, -1, list, out error); };
            try
            {
                Assert.Equal("MWh", linked.GetUnit(pages));
            }
            finally
            {
                Page.GetPageFunction = null;
            }

            // A [row/column] reference takes the unit of that cell, here the power page, and plain
            // text such as GJ is used as the unit itself.
            energy.AdditionalInfo = "[0/3]";
            Assert.Equal("[0/3]", energy.AdditionalInfo);
            Assert.Equal("kW", energy.GetUnit(pages));
            energy.AdditionalInfo = "{4,3}";
            Assert.Equal("MWh", energy.GetUnit(pages));
            energy.AdditionalInfo = "GJ";
            Assert.Equal("GJ", energy.GetUnit(pages));
        }
    }
}
