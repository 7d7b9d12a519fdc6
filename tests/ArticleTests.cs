/*
 * Checks the article model: devices with their options, variant and socket cards, and the
 * Combination matrix that decides which article numbers may share an order. OrderData builds every
 * fixture. It assigns the static Article.CombinationMatrix, so each test that adds articles calls
 * UseMatrix first. The pages it makes carry row, column and an ID of row * 1000 + column, which
 * the expected dump text and cell lookups depend on. ArticleTests exercises option handling,
 * copies, page lists, socket pages, variant merging and taking over changed values.
 * CombinationTests loads, queries and saves the matrix file and checks the category rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PageTypeDefinition;
using SolraRo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Articles of a device order, and the combination matrix they are checked against.
    /// </summary>
    public static class OrderData
    {
        public const uint Device = 51000;
        public const uint BusCard = 95100;
        public const uint OutputCard = 95228;
        public const uint InputCard = 95300;
        public const uint Verification = 60000;
        public const uint Forbidden = 60001;

        /// <summary>
        /// Every pair of the order's articles allowed once, except Forbidden beside the device.
        /// </summary>
        public static void UseMatrix()
        {
            // The numbers 1 to 5 are the option numbers that AddDefaultArticles and the tests use,
            // so the matrix must know them.
            uint[] numbers = { Device, 1, 2, 3, 4, 5, BusCard, OutputCard, InputCard, Verification, Forbidden };
            // Each article maps to every article with the value 1, itself included.
            Dictionary<uint, Dictionary<uint, uint>> matrix = numbers.ToDictionary(a => a, a => numbers.ToDictionary(b => b, b => 1u));
            // Only the entry keyed first by Forbidden and then by Device is cleared, so adding
            // Forbidden to an order that holds the device is refused.
            matrix[Forbidden][Device] = 0;
            Article.CombinationMatrix = new Combination { ArticleMatrix = matrix };
        }

        /// <summary>
        /// Gives a page its cell position and ID and returns it with its own type, so that callers
        /// can keep chaining.
        /// </summary>
        public static T Leaf<T>(T page, int row, int column, int id) where T : Page
        {
            page.Row = row;
            page.Column = column;
            page.VirtualCell_ID = id;
            return page;
        }

        public static info_pagetyp Info(string identifier, int row, params Page[] pages)
        {
            // The info page always sits in column 0. Its ID is row * 1000, so row 5 gives 5000.
            info_pagetyp info = Leaf(new info_pagetyp { Identifier = identifier }, row, 0, row * 1000);
            info.PageList = new List<Page>(pages);
            return info;
        }

        public static nummer_pagetyp Nummer(int row, int column, int value)
        {
            // The upper limit is set high so that any value a test writes stays within range.
            nummer_pagetyp page = Leaf(new nummer_pagetyp { UpperLimit = 99999999, Identifier = "Number " + column }, row, column, row * 1000 + column);
            page.Value = value;
            return page;
        }

        public static ArticleDevice NewDevice()
        {
            ArticleDevice device = new ArticleDevice { Number = Device, ShortName = "Heat meter", FirmwareVersion = new Version(2, 1, 0) };
            // The device value 7 in row 0, column 2 is what later tests read back through GetCell,
            // copies and imports.
            device.PageList.Add(Info("Device", 0, Nummer(0, 1, 0), Nummer(0, 2, 7)));
            return device;
        }

        public static ArticleCard NewCard(uint number, ArticleCard.EnumCategoryCard category)
        {
            ArticleCard card = new ArticleCard { Number = number, Category = category, ShortName = "Card " + number };
            // Every card puts its info page in row 5, so socket tests can tell card pages from
            // device pages in row 0.
            card.PageList.Add(Info("Card " + number, 5, Nummer(5, 1, 0), Nummer(5, 2, 0)));
            return card;
        }
    }

    public class ArticleTests
    {
        [Fact]
        public void DeviceCollectsOptionsVariantAndSockets()
        {
            OrderData.UseMatrix();
            ArticleDevice device = OrderData.NewDevice();
            // The defaults are options 2, 3 and 5 added after the device, and the first of them is
            // named "Default pulse value".
            device.AddDefaultArticles();
            Assert.Equal(new uint[] { OrderData.Device, 2, 3, 5 }, device.ArticleNumbers);
            Assert.Equal("Default pulse value", device.Options[0].ShortName);

            ArticleOption verification = new ArticleOption { Number = OrderData.Verification, Category = ArticleOption.EnumCategoryOption.Verification, SpecialInfo = 1 };
            device.AddOption(verification);
            // The second add of the same option is expected to change nothing, so the option
            // appears once.
            device.AddOption(verification);
            Assert.Equal(new uint[] { 2, 3, 5, OrderData.Verification }, device.Options.Select(o => o.Number));
            device.RemoveOption(device.Options.First(o => 3 == o.Number));
            Assert.Equal(new uint[] { OrderData.Device, 2, 5, OrderData.Verification }, device.ArticleNumbers);
            // The copy constructor has to copy the options and the switch list. The asserts that
            // follow show that removing an option from the copy and flipping its first switch
            // leave the original as it was.
            ArticleDevice copy = new ArticleDevice(device);
            copy.RemoveOption(copy.Options[0]);
            copy.SwitchList[0] = ArticleDevice.EnumSwitch.Left;
            Assert.Equal(new uint[] { 2, 5, OrderData.Verification }, device.Options.Select(o => o.Number));
            Assert.Equal(ArticleDevice.EnumSwitch.Right, device.SwitchList[0]);

            // SetVariant turns the option into an ArticleVariant, stores it as the device variant
            // and returns that same object.
            ArticleVariant volume = device.SetVariant(new ArticleOption { Number = 1, Category = ArticleOption.EnumCategoryOption.Variant, ShortName = "Volume" });
            Assert.Same(volume, device.Variant);
            Assert.Equal("Volume", volume.ShortName);

            device.Socket_1 = new ArticleCard { Terminal_1A_1 = "T+", Terminal_1B_2 = "T-" };
            device.Socket_2 = new ArticleCard { Terminal_2A_2 = "Bus" };
            // Only three terminals are set. Terminal_1A_1 becomes the first legend entry,
            // Terminal_1B_2 the fourth and Terminal_2A_2 the sixth; every other entry is an empty
            // string.
            Assert.Equal(new[] { "T+", "", "", "T-", "", "Bus" }, device.getConnectionDiagramTerminalLegend());

            device.Measure = ArticleDevice.EnumMeasure.Heat;
            device.Supply = ArticleDevice.EnumSupply.Battery;
            device.SwitchList[1] = ArticleDevice.EnumSwitch.Left;
            device.SwitchList[2] = ArticleDevice.EnumSwitch.Left_Locked;
            List<string> hints = device.Hints();
            Assert.Equal("Heat, Battery", hints[0]);
            // Worked example: switch 0 is still Right, switch 1 is Left, switch 2 is Left_Locked
            // and is printed as Left, and switches 3 and 4 keep their default Right.
            Assert.Equal("Switches: Right, Left, Left, Right, Right", hints[1]);
            device.Supply = ArticleDevice.EnumSupply.invalid;
            // An invalid supply makes the whole first hint read "Invalid" instead of listing the
            // measure and the supply.
            Assert.Equal("Invalid", device.Hints()[0]);

            device.Variant = null;
            // The Options setter is expected to pick out an ArticleVariant, make it the device
            // variant, and keep it in ArticleList.
            device.Options = device.Options.Concat(new[] { new ArticleVariant { Number = 4, ShortName = "Flow" } }).ToArray();
            Assert.Contains(device.ArticleList, a => 4 == a.Number);
            Assert.Equal(4u, device.Variant.Number);
        }

        [Fact]
        public void PageListOfAllArticlesIsDumped()
        {
            OrderData.UseMatrix();
            ArticleDevice device = OrderData.NewDevice();
            device.Variant = new ArticleVariant { Number = 1, ShortName = "Volume" };
            device.Variant.PageList.Add(OrderData.Info("Variant", 1, OrderData.Nummer(1, 1, 3)));

            List<Article.DevicePage> pages;
            Assert.True(device.GetPageList(out pages));
            // Five pages: the device info page and its two number pages, plus the variant info
            // page and its one number page.
            Assert.Equal(5, pages.Count);

            string dump;
            Assert.True(device.DumpPageList(4711, out dump));
            string[] lines = dump.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The first dump line names the serial number, then each article as number and short
            // name.
            Assert.Equal("SN : 4711, 51000 - Heat meter, 1 - Volume", lines[0]);
            Assert.Equal("[00/02], (00002), 'Number 2': Value = '7'", lines[3]);
            // The ID 1001 (row 1 * 1000 + column 1) is padded to five digits, and row and column
            // to two digits each.
            Assert.Equal("[01/01], (01001), 'Number 1': Value = '3'", lines[5]);

            // One null page in any article's list makes GetPageList fail as a whole.
            device.Variant.PageList.Add(null);
            Assert.False(device.GetPageList(out pages));
        }

        [Fact]
        public void SocketPageListFollowsTheCardAndItsLayerPages()
        {
            OrderData.UseMatrix();
            ArticleDevice device = OrderData.NewDevice();
            ArticleCard card = OrderData.NewCard(OrderData.OutputCard, ArticleCard.EnumCategoryCard.Output);
            // The layer page belongs to socket 2, so it is left out while the card sits in socket
            // 1.
            layer_pagetyp layer = new layer_pagetyp { SocketRelationship = layer_pagetyp.EnumAssociatedSocket.Socket_2 };
            card.PageList[0].PageList.Add(layer);
            device.Socket_1 = card;

            Page socket = Assert.Single(device.getSocketSpecificPageList(1));
            Assert.Equal("Card 95228", socket.Identifier);
            // Only the card's two number pages remain below the socket's info page.
            Assert.Equal(card.PageList[0].PageList.Take(2), socket.PageList);

            layer.SocketRelationship = layer_pagetyp.EnumAssociatedSocket.Socket_All;
            // With Socket_All, the test expects the layer page to be the only child of the
            // socket's info page.
            Assert.Same(layer, Assert.Single(device.getSocketSpecificPageList(1)[0].PageList));

            layer.SocketRelationship = layer_pagetyp.EnumAssociatedSocket.Socket_1;
            device.Socket_2 = card;
            // The same card now sits in both sockets, and socket 2 shows the layer page that is
            // bound to Socket_1.
            Assert.Same(layer, Assert.Single(device.getSocketSpecificPageList(2)[0].PageList));
            ArticleCard bus = device.Socket_2 = OrderData.NewCard(OrderData.BusCard, ArticleCard.EnumCategoryCard.Bus);
            // The bus card has no layer page, and its socket-2 list keeps only its second number
            // page.
            Assert.Same(bus.PageList[0].PageList[1], Assert.Single(device.getSocketSpecificPageList(2)[0].PageList));
        }

        [Fact]
        public void VariantsAreCopiedAndMerged()
        {
            ArticleOption option = new ArticleOption { Number = 4, ShortName = "Flow", Category = ArticleOption.EnumCategoryOption.Medium };
            // DeepCopy keeps the number and short name but always sets the category to Variant,
            // whatever the option's category was.
            ArticleVariant flow = ArticleVariant.DeepCopy(option, Article.GetAvailablePageTypes());
            Assert.Equal(4u, flow.Number);
            Assert.Equal("Flow", flow.ShortName);
            Assert.Equal(ArticleOption.EnumCategoryOption.Variant, flow.Category);

            flow.PageList.Add(OrderData.Info("Variant", 0, OrderData.Nummer(0, 1, 1)));
            // The device has an info page in row 0 and one in row 3. Only row 0 has a counterpart
            // in the variant.
            List<Page> device = new List<Page> { OrderData.Info("Device", 0, OrderData.Nummer(0, 2, 2)), OrderData.Info("Extra", 3) };
            List<Page> merged = ArticleVariant.Merge(device, flow);
            // The variant's info page replaces the device's page in row 0, and the page in row 3
            // stays.
            Assert.Equal(new[] { "Variant", "Extra" }, merged.Select(p => p.Identifier));
            // The merged row-0 page holds the variant cell in column 1 and the device cell in
            // column 2.
            Assert.Equal(new[] { 1, 2 }, merged[0].PageList.Select(p => p.Column));
            // Merge adds the device cell to a copy, so the variant's own page list is not changed.
            Assert.Single(flow.PageList[0].PageList);
        }

        [Fact]
        public void FixBoxAndCopyDevicesAreDeepCopies()
        {
            OrderData.UseMatrix();
            ArticleDevice device = OrderData.NewDevice();
            device.Socket_1 = OrderData.NewCard(OrderData.BusCard, ArticleCard.EnumCategoryCard.Bus);
            ArticleFixDevice fix = ArticleFixDevice.DeepCopy(device, Article.GetAvailablePageTypes());
            Assert.Equal(OrderData.Device, fix.Number);
            Assert.Equal(OrderData.BusCard, fix.Socket_1.Number);
            // The cell value 7 is copied, and the next assert shows that the info page is a new
            // object and not shared.
            Assert.Equal(7, ((nummer_pagetyp)fix.PageList[0].PageList[1]).Value);
            Assert.NotSame(device.PageList[0], fix.PageList[0]);

            fix.Number = 52000;
            ArticleBoxDevice box = ArticleBoxDevice.DeepCopy(fix, Article.GetAvailablePageTypes());
            Assert.Equal(52000u, box.Number);
            // After the number changes to 52000, getBaseArticleNumber still gives the number of
            // the device the copy came from.
            Assert.Equal(OrderData.Device, box.getBaseArticleNumber());
            ArticleCopyDevice copy = ArticleCopyDevice.DeepCopy(box, Article.GetAvailablePageTypes());
            Assert.IsType<ArticleCopyDevice>(copy);
            Assert.Equal(OrderData.Device, copy.BaseNumber);
        }

        [Fact]
        public void ModifiedValuesAreTakenByCell()
        {
            ArticleDevice target = OrderData.NewDevice();
            ArticleDevice source = OrderData.NewDevice();
            nummer_pagetyp changed = (nummer_pagetyp)source.PageList[0].PageList[1];
            changed.Value = 42;
            changed.HasBeenChanged = true;
            // Only cells marked HasBeenChanged are taken over, and the call reports success.
            Assert.True(target.TakeModifiedValuesFrom(source));
            nummer_pagetyp taken = (nummer_pagetyp)target.PageList[0].PageList[1];
            Assert.Equal(42, taken.Value);
            Assert.True(taken.HasBeenChanged);
            // The unchanged cell in column 1 stays unmarked on the target.
            Assert.False(target.PageList[0].PageList[0].HasBeenChanged);
        }
    }

    public class CombinationTests
    {
        /// <summary>
        /// The file path is built from the project root, so the tests do not depend on the working
        /// folder.
        /// </summary>
        private static string MatrixFile { get { return Path.Combine(TestFiles.Root, "tests", "data", "combination.csv"); } }

        [Fact]
        public void MatrixIsLoadedCheckedAndSavedAgain()
        {
            // The loaded matrix is also made the static one that articles check against.
            Combination combination = Article.CombinationMatrix = new Combination();
            Assert.True(combination.Load(MatrixFile));
            Assert.Equal(1u, combination.ArticleMatrix[OrderData.BusCard][OrderData.Device]);
            Assert.Equal(0u, combination.ArticleMatrix[OrderData.Verification][OrderData.BusCard]);

            // With the device in the list, a third Verification is allowed.
            Assert.True(combination.CanAdd(OrderData.Verification, new List<uint> { OrderData.Device, OrderData.Verification, OrderData.Verification }));
            // With three Verifications already in the list, one more is refused.
            Assert.False(combination.CanAdd(OrderData.Verification, new List<uint> { OrderData.Verification, OrderData.Verification, OrderData.Verification }));
            // 70000 is not in the file, so any non-empty list refuses it, while an empty list
            // accepts it.
            Assert.False(combination.CanAdd(70000, new List<uint> { OrderData.Device }));
            Assert.True(combination.CanAdd(70000, new List<uint>()));
            // An entry of 0 in the list is passed over, whereas the unknown 99999 is refused with
            // an error message that names both numbers.
            Assert.True(combination.CanAdd(OrderData.Device, new List<uint> { 0 }));
            Assert.False(combination.CanAdd(OrderData.Device, new List<uint> { 99999 }));
            Assert.Contains("Combination missing: 51000 and 99999", combination.LastErrorMessage);
            combination.IgnoreCombinationMatrix = true;
            // With IgnoreCombinationMatrix set, the pair that the file forbids is accepted.
            Assert.True(combination.CanAdd(OrderData.Verification, new List<uint> { OrderData.BusCard }));

            string saved = Path.Combine(TestFiles.NewFolder(), "saved.csv");
            Assert.True(combination.Save(saved));
            // Saving has to give back the file line by line, in the same order and format.
            Assert.Equal(File.ReadAllLines(MatrixFile), File.ReadAllLines(saved));
            // A failed load still leaves the three rows that were loaded before.
            Assert.False(combination.Load(saved + ".missing"));
            Assert.Equal(3, combination.ArticleMatrix.Count);
        }

        [Fact]
        public void CategoriesAreSortedAndCheckedForASecondArticle()
        {
            Combination combination = new Combination();
            ArticleOption water = new ArticleOption { Number = 3, Category = ArticleOption.EnumCategoryOption.Medium };
            ArticleOption glycol = new ArticleOption { Number = 7, Category = ArticleOption.EnumCategoryOption.Medium };
            ArticleOption pulse = new ArticleOption { Number = 2, Category = ArticleOption.EnumCategoryOption.AddOn1 };
            // Before SortArticles has run, no categories are known, so 7 is accepted beside 3.
            Assert.True(combination.NoArticleInThatCategorySelected(7, new List<uint> { 3 }));
            Assert.True(combination.SortArticles(new List<Article> { new ArticleDevice { Number = 51000 }, water, glycol, pulse }));
            // Once sorted, 3 and 7 both fall in the Medium category, so 7 is refused when 3 is
            // already selected.
            Assert.False(combination.NoArticleInThatCategorySelected(7, new List<uint> { 51000, 3 }));
            // Option 2 is AddOn1 and the device is in no option category, so neither of them
            // blocks 7.
            Assert.True(combination.NoArticleInThatCategorySelected(7, new List<uint> { 51000, 2 }));

            Assert.False(combination.SortArticles(new List<Article> { water, new ArticleOption { Number = 3, Category = ArticleOption.EnumCategoryOption.Medium } }));
            Assert.Contains("Duplicate Article Number : 3", combination.LastErrorMessage);
            // An option with its category left at the default also makes sorting fail.
            Assert.False(combination.SortArticles(new List<Article> { new ArticleOption { Number = 9 } }));
        }
    }
}
