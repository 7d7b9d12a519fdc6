/*
 * Checks text lookups from SolraRo's embedded resources: a known key, the fallback for an unknown
 * one, the supported language list, and the message a refused Combination sends through
 * ShowMessageEvent.
 */
using System.Collections.Generic;
using System.Linq;
using PageTypeDefinition;
using SolraRo;
using Xunit;

namespace Tests
{
    public class TextResourcesTests
    {
        [Fact]
        public void TextComesFromTheEmbeddedResources()
        {
            Assert.Equal("Water (cold, hot, drinking)", Resources.Text("Medium_Water"));
            // An unknown key comes back as "# " followed by the key instead of throwing.
            Assert.Equal("# no_such_text", Resources.Text("no_such_text"));
            Assert.Equal("Uninitialized device", new ArticleOption().DeviceName);
        }

        [Fact]
        public void SupportedLanguagesListEnglish()
        {
            Assert.Contains("en", Resources.Instance.getSupportedLanguages().Select(c => c.Name));
        }

        [Fact]
        public void RefusedCombinationShowsItsText()
        {
            string shown = null;
            Combination combination = new Combination { ShowMessageEvent = message => shown = message };
            // Article 10's row gives article 20 a value of 0. CanAdd is expected to refuse the
            // pair and pass the resource text to the event.
            combination.ArticleMatrix[10] = new Dictionary<uint, uint> { { 10, 0 }, { 20, 0 } };
            Assert.False(combination.CanAdd(10, new List<uint> { 20 }));
            Assert.Equal(Resources.Text("txt_CombinationNotAllowed"), shown);
            Assert.StartsWith("Restrictions in _Annex G_", shown);
        }
    }
}
