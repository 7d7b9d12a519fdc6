/*
 * Turns an option article into a variant and merges page trees. DeepCopy round-trips the option
 * through XML and renames its type so that it reads back as an ArticleVariant. Merge starts from a
 * copy of the variant's pages and folds each device page into it by matching Layer, Row and
 * Column. It recurses into children and then sorts the pages by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriroRio;
using System.Diagnostics;

namespace PageTypeDefinition
{
    [Serializable]
    public class ArticleVariant : ArticleOption
    {
        public ArticleVariant()
        {
            Category = ArticleOption.EnumCategoryOption.Variant;
        }

        /// <summary>
        /// Returns null when the serialized text does not contain "ArticleOption". The replace
        /// changes every occurrence of that text, including any inside data values, not only the
        /// element names.
        /// </summary>
        public static ArticleVariant DeepCopy(ArticleOption original, Type[] possibleTypes)
        {
            ArticleVariant thatVariant = null;
            string xml = "";

            Debug.WriteLine(" --- XMLSerializer.SerializeToXml<ArticleDevice> ---");
            Encoding enc;
            xml = PriroRio.XMLSerializer.SerializeToXml<ArticleOption>(original, possibleTypes, out enc);
            if (xml.Contains("ArticleOption"))
            {
                xml = xml.Replace("ArticleOption", "ArticleVariant");
                Debug.WriteLine(" --- XMLSerializer.DeSerializeFromXml<ArticleBoxDevice> ---");
                thatVariant = PriroRio.XMLSerializer.DeSerializeFromXml<ArticleVariant>(xml, possibleTypes);
                thatVariant.Category = ArticleOption.EnumCategoryOption.Variant;
            }

            return thatVariant;
        }

        public static List<Page> Merge(List<Page> devicePageList, ArticleVariant variant)
        {
            // The variant's pages form the base: where positions match, the variant's page is kept
            // and only the device page's children are merged into it.
            List<Page> thatPageList = Deep.Copy(variant.PageList, Page.getAvailablePageTypes());

            foreach (Page sourcePage in devicePageList)
            {
                thatPageList = Merge(sourcePage, thatPageList);
            }

            // Put the pages in the right order! This is helpful for DIN073 and MBus devices
            thatPageList = thatPageList
                    .OrderBy(element =>
                        element.Layer * 1000000 + element.Row * 1000 + element.Column
                    ).ToList();

            return thatPageList;
        }

        /// <summary>
        /// Merges one page into a list. A page at the same Layer, Row and Column takes in the
        /// source's children recursively; otherwise the source object itself, not a copy, is
        /// appended.
        /// </summary>
        public static List<Page> Merge(Page source, List<Page> targetPages)
        {
            // This is the argument list itself, so Add changes the caller's list before sorting
            // returns a new one.
            List<Page> thatPageList = targetPages;
            Boolean bPageNotfound = true;

            foreach (Page targetPage in targetPages)
            {
                if (targetPage.Row == source.Row && targetPage.Column == source.Column && targetPage.Layer == source.Layer)
                {
                    bPageNotfound = false;
                    foreach (Page childPage in source.PageList)
                    {
                        targetPage.PageList = Merge(childPage, targetPage.PageList);
                    }
                    // Stops at the first position match; later pages at the same position are left
                    // untouched.
                    break;
                }
            }

            // The sort key is Layer*1000000 + Row*1000 + Column, so layer 1, row 2, column 3 gives
            // 1002003. The order follows position only while Row and Column stay below 1000.
            if (bPageNotfound)
            {
                thatPageList.Add(source);

                // Put the pages in the right order! This is helpful for DIN073 and MBus devices
                thatPageList = thatPageList
                    .OrderBy(element =>
                        element.Layer * 1000000 + element.Row * 1000 + element.Column
                    ).ToList();
            }

            return thatPageList;
        }
    }
}
