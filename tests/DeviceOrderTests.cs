/*
 * Drives a whole order, Device_SAP, from adding articles through cell and unit lookups to XML
 * export and import. NewOrder installs the shared combination matrix, creates the order with
 * serial number 4711 and order 7, and adds the fixture device, which then becomes Parameter. The
 * tests check where cards and variants land and which articles are refused, the bit codes and
 * reset rules of the temperature limits, and how Import merges an exported order with catalogue
 * variants and devices. The helpers Export and Import keep the XML and the long import signature
 * in one place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PageTypeDefinition;
using PriroRio;
using SolraRoMatrixProvider;
using Xunit;

namespace Tests
{
    public class DeviceOrderTests
    {
        private static Device_SAP NewOrder(out ArticleDevice device)
        {
            OrderData.UseMatrix();
            Device_SAP order = new Device_SAP { SN = 4711, Order = 7 };
            device = OrderData.NewDevice();
            // AddArticle returns the article it accepted, so the same object shows that the device
            // was taken.
            Assert.Same(device, order.AddArticle(device));
            return order;
        }

        [Fact]
        public void OrderIsBuiltFromDeviceVariantOptionAndCards()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            List<string> changed = new List<string>();
            order.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            int listChanges = 0;
            order.EventArticleListChanged += (sender, e) => listChanges++;
            List<string> log = new List<string>();
            Device_SAP.LogEvent record = log.Add;
            Device_SAP.MyLog += record;

            Assert.Same(device, order.Parameter);
            // Adding the device also adds its default options 2, 3 and 5.
            Assert.Equal(new uint[] { OrderData.Device, 2, 3, 5 }, order.ArticleNumbers);
            ArticleVariant volume = new ArticleVariant { Number = 1, ShortName = "Volume" };
            Assert.Same(volume, order.AddArticle(volume));
            Assert.Same(volume, device.Variant);
            ArticleOption verification = new ArticleOption { Number = OrderData.Verification, Category = ArticleOption.EnumCategoryOption.Verification };
            Assert.NotNull(order.AddArticle(verification));
            // Forbidden has a 0 in the matrix beside the device, so AddArticle returns null.
            Assert.Null(order.AddArticle(new ArticleOption { Number = OrderData.Forbidden }));

            ArticleCard bus = OrderData.NewCard(OrderData.BusCard, ArticleCard.EnumCategoryCard.Bus);
            ArticleCard output = OrderData.NewCard(OrderData.OutputCard, ArticleCard.EnumCategoryCard.Output);
            Assert.NotNull(order.AddArticle(bus));
            Assert.NotNull(order.AddArticle(output));
            // The first card, the bus card, goes to socket 2 and the output card to socket 1. The
            // input card that follows is refused.
            Assert.Same(bus, device.Socket_2);
            Assert.Same(output, device.Socket_1);
            Assert.Null(order.AddArticle(OrderData.NewCard(OrderData.InputCard, ArticleCard.EnumCategoryCard.Input)));
            Assert.True(order.IsArticleCard(OrderData.BusCard));
            // The expected order is device, variant, the card in socket 1, the card in socket 2,
            // then the options.
            Assert.Equal(new uint[] { OrderData.Device, 1, OrderData.OutputCard, OrderData.BusCard, 2, 3, 5, OrderData.Verification }, order.ArticleNumbers);
            Assert.Equal(order.ArticleNumbers, order.ArticleBindingList.Select(a => a.Number));

            Assert.Same(volume, order.GetArticle(1));
            Assert.Equal("Water (cold, hot, drinking)", order.GetArticle(3).ShortName);
            // The Point holds column 2 and row 0, and selects the device cell whose value is 7.
            Assert.Equal(7, ((nummer_pagetyp)order.GetCell(new Point(2, 0), -1)).Value);

            Assert.True(order.RemoveArticle(output));
            // Removing a card frees only its own socket.
            Assert.Null(device.Socket_1);
            Assert.Same(bus, device.Socket_2);
            Assert.True(order.RemoveArticle(verification));
            Assert.True(order.RemoveArticle(volume));
            Assert.Null(device.Variant);
            Assert.Equal(new uint[] { OrderData.Device, OrderData.BusCard, 2, 3, 5 }, order.ArticleNumbers);
            Assert.True(order.RemoveArticle(device));
            // Removing the device also clears Parameter, and the property-change events recorded
            // along the way include Parameter and ArticleDeviceSelected.
            Assert.Null(order.Parameter);
            Assert.Contains("Parameter", changed);
            Assert.Contains("ArticleDeviceSelected", changed);
            Assert.True(0 < listChanges);
            Device_SAP.MyLog -= record;
            Device_SAP.Log("not recorded");
            Assert.Contains(string.Format("RemoveArticle({0})", device.Name), log);
            // A line logged after the handler is removed is not recorded.
            Assert.DoesNotContain("not recorded", log);
        }

        [Fact]
        public void VariantGivenAsAnOptionLeavesTheOptions()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            Assert.NotNull(order.AddArticle(new ArticleOption { Number = 1, Category = ArticleOption.EnumCategoryOption.Variant, ShortName = "Volume" }));
            Assert.Equal("Volume", device.Variant.ShortName);
            // The variant given as an option is taken out of the option list, so
            // ArticleBaseNumbers holds 1 once.
            Assert.Single(device.ArticleBaseNumbers, 1u);
            Assert.NotNull(order.AddArticle(new ArticleOption { Number = OrderData.Verification, Category = ArticleOption.EnumCategoryOption.Verification }));
        }

        [Fact]
        public void CardMovesAsideForACardThatPrefersItsSlot()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            ArticleCard first = OrderData.NewCard(OrderData.OutputCard, ArticleCard.EnumCategoryCard.Output);
            first.SecondPreferedSlot = 2;
            ArticleCard second = OrderData.NewCard(OrderData.InputCard, ArticleCard.EnumCategoryCard.Input);
            order.AddArticle(first);
            order.AddArticle(second);
            // The output card has socket 2 as its second choice, so it moves there when the input
            // card takes socket 1.
            Assert.Same(second, device.Socket_1);
            Assert.Same(first, device.Socket_2);

            Assert.True(order.RemoveArticle(second));
            // When the input card is removed, the output card moves back to socket 1.
            Assert.Same(first, device.Socket_1);
            Assert.Null(device.Socket_2);
        }

        [Fact]
        public void TemperatureLimitsAreRefusedAndReset()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            order.VerifyTemperatures = true;
            // The result is a bit set. Cold -50 gives 1 with the text "Cold; ", equal bounds give
            // 2 | 32, and a zero difference range gives 8 | 16.
            Assert.Equal(0, order.VerifyTemperatureRange(0, 200, 3, 190));
            Assert.Equal(1, order.VerifyTemperatureRange(-50, 200, 3, 190));
            Assert.Equal("Cold; ", order.TemperaturErrors);
            Assert.Equal(2 | 32, order.VerifyTemperatureRange(100, 100, 3, 190));
            Assert.Equal(8 | 16, order.VerifyTemperatureRange(0, 200, 0, 0));
            order.AbsoluteTempMin = -50;
            // While VerifyTemperatures is on, the setter refuses -50 and keeps 0, but it accepts
            // 5.
            Assert.Equal(0, order.AbsoluteTempMin);
            order.AbsoluteTempMin = 5;
            Assert.Equal(5, order.AbsoluteTempMin);

            order.AddArticle(new ArticleOption { Number = OrderData.Verification, Category = ArticleOption.EnumCategoryOption.Verification, ShortName = "MID" });
            // With the MID verification option, a cold limit of -10 adds bit 64 and the text
            // "test_temp4; ".
            Assert.Equal(64, order.VerifyTemperatureRange(-10, 200, 3, 190));
            Assert.Equal("test_temp4; ", order.TemperaturErrors);

            order.VerifyTemperatures = false;
            // With the checks switched off, the setters take values that would otherwise be
            // refused.
            order.AbsoluteTempMin = -10;
            order.TempDiffMin = 250;
            order.VerifyTemperatures = true;
            Assert.Equal(0, order.VerifyTemperatureRange(0, 200, 3, 190));
            Assert.Equal(32 | 64, order.VerifyTemperatureRange(0, 200, 201, 202));
            // AssertTemperatureRange fails on these values and resets all four limits to 0, 200, 3
            // and 200.
            Assert.False(order.AssertTemperatureRange());
            Assert.Equal(new[] { 0, 200, 3, 200 }, new[] { order.AbsoluteTempMin, order.AbsoluteTempMax, order.TempDiffMin, order.TempDiffMax });
            Assert.EndsWith("test_temp5; ", order.TemperaturErrors);

            Assert.True(order.RemoveArticle(device));
            order.TempDiffMax = 150;
            // Once the device is removed, TempDiffMax takes 150.
            Assert.Equal(150, order.TempDiffMax);
        }

        [Fact]
        public void SecondaryAddressAndUnitsComeFromTheMatrix()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            RalmeVik matrix = new RalmeVik { SecondaryAddress = new nummer_pagetyp { Row = 0, Column = 1 } };
            order.MatrixInterface = matrix;
            // The test expects the serial number to land in the cell at row 0, column 1, the
            // position of the matrix's SecondaryAddress, even after MatrixInterface is set back to
            // null.
            order.MatrixInterface = null;
            Assert.True(order.SetMBusSecondaryAddressToSerialNumber(4712, device));
            Assert.Equal(4712, ((nummer_pagetyp)device.PageList[0].PageList[0]).Value);
            // Only the address cell changes. The neighbouring cell keeps 7.
            Assert.Equal(7, ((nummer_pagetyp)device.PageList[0].PageList[1]).Value);

            nummer_pagetyp power = (nummer_pagetyp)device.PageList[0].PageList[1];
            power.Unit = "kW";
            Page linked = OrderData.Nummer(0, 3, 1);
            linked.MatrixUnitCoordinates = new Point(2, 0);
            device.PageList[0].PageList.Add(linked);
            // The linked page has no unit of its own and takes the unit of the cell at column 2,
            // row 0.
            Assert.Equal("kW", order.GetUnit(linked));
        }

        private static string Export(Device_SAP order)
        {
            System.Text.Encoding encoding;
            // The encoding that serialisation reports is not used here. Only the XML text is kept.
            return XMLSerializer.SerializeToXml(order, Article.GetAvailablePageTypes(), out encoding);
        }

        [Fact]
        public void ImportGivesTheExportedOrder()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            order.AddArticle(new ArticleVariant { Number = 1, ShortName = "Volume" });
            order.AddArticle(OrderData.NewCard(OrderData.BusCard, ArticleCard.EnumCategoryCard.Bus));

            Device_SAP imported;
            string error;
            Assert.True(Device_SAP.Import(Export(order), out imported, out error), error);
            Assert.Equal(4711u, imported.SN);
            Assert.Equal(order.ArticleNumbers, imported.ArticleNumbers);
            Assert.Equal(OrderData.BusCard, imported.Parameter.Socket_2.Number);
            Assert.Equal(7, ((nummer_pagetyp)imported.Parameter.PageList[0].PageList[1]).Value);
            // Import restores the InfoPage back-link of each cell to its info page.
            Assert.Same(imported.Parameter.PageList[0], imported.Parameter.PageList[0].PageList[1].InfoPage);

            Assert.False(Device_SAP.Import("<Device_SAP>", out imported, out error));
            // Text that cannot be read as an order gives this fixed message.
            Assert.Equal("Import error: Incompatible program version and device!", error);
        }

        private static bool Import(string xml, uint order, uint sn, uint newSN, List<KeyValuePair<string, object>> variants, List<KeyValuePair<string, object>> devices, out Device_SAP imported, out string error, out string status)
        {
            List<KeyValuePair<string, object>> none = new List<KeyValuePair<string, object>>();
            // Only the order, the serial numbers and the catalogue lists vary between calls.
            // Everything else is fixed.
            return Device_SAP.Import(xml, order, sn, newSN, false, new RalmeVik(), new Dictionary<uint, Device_SAP>(), variants, devices, none, none,
                true, null, null, null, out imported, out error, out status);
        }

        [Fact]
        public void ImportOfAnOrderChoosesTheVariantAndSerialNumber()
        {
            ArticleDevice device;
            Device_SAP order = NewOrder(out device);
            device.Options = device.Options.Concat(new[] { new ArticleOption { Number = 4, Category = ArticleOption.EnumCategoryOption.Variant, ShortName = "Flow" } }).ToArray();
            string xml = Export(order);

            ArticleVariant catalogVariant = new ArticleVariant { Number = 4, ShortName = "Flow rate" };
            ArticleDevice catalogDevice = OrderData.NewDevice();
            catalogDevice.PageList[0].Identifier = "Catalogue";
            List<KeyValuePair<string, object>> variants = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("4", catalogVariant) };
            // Only the entry keyed "51000 Heat meter" may be chosen, not the one keyed "151000
            // Cold meter", although that key contains 51000 too.
            List<KeyValuePair<string, object>> devices = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("151000 Cold meter", OrderData.NewDevice()), new KeyValuePair<string, object>("51000 Heat meter", catalogDevice) };

            Device_SAP imported;
            string error, status;
            Assert.True(Import(xml, 7, 0, 4800, variants, devices, out imported, out error, out status), error);
            Assert.Equal(4800u, imported.SN);
            // Order 7 matches the export, and the new serial number 4800 replaces 4711. The status
            // text reports the change.
            Assert.Equal("Pasted: serial number 4711 replaced by 4800.", status);
            Assert.Equal("Flow rate", imported.Parameter.Variant.ShortName);
            // The variant option 4 is replaced by the catalogue variant under key "4", and the
            // device pages come from the catalogue device.
            Assert.DoesNotContain(imported.Parameter.Options, o => 4 == o.Number);
            Assert.Equal("Catalogue", imported.Parameter.PageList[0].Identifier);
            Assert.False(imported.IsInProduction);

            Assert.True(Import(xml, 0, 4711, 4711, variants, devices, out imported, out error, out status), error);
            // With order 0 and the old serial number, the export is used as a template.
            Assert.Equal("Template used for serial number 4711.", status);

            Assert.False(Import(xml, 8, 0, 0, variants, devices, out imported, out error, out status));
            // Order 8 does not match the exported order 7, so the import fails, although imported
            // still holds the exported order.
            Assert.Equal(7u, imported.Order);
            Assert.False(Import("<Device_SAP>", 8, 0, 0, variants, devices, out imported, out error, out status));
            Assert.StartsWith("Import error: order 8 could not be read: ", error);

            ((nummer_pagetyp)device.PageList[0].PageList[1]).Value = 42;
            device.Options = device.Options.Where(o => 4 != o.Number).ToArray();
            // The export is taken again without the variant option. The device value has changed
            // to 42 beforehand.
            Assert.True(Import(Export(order), 7, 0, 0, variants, devices, out imported, out error, out status), error);
            Assert.Null(imported.Parameter.Variant);
            // With no variant chosen, the device keeps its exported cell values instead of the
            // catalogue's.
            Assert.Equal(42, ((nummer_pagetyp)imported.Parameter.PageList[0].PageList[1]).Value);
        }
    }
}
