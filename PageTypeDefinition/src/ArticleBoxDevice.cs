/*
 * Adds a source serial number to ArticleFixDevice. It turns any ArticleDevice into this type by
 * passing it through XMLSerializer text, rewriting the type names in that text and reading it
 * back.
 */
using System;
using PriroRio;

namespace PageTypeDefinition
{
    [Serializable]
    public class ArticleBoxDevice : ArticleFixDevice
    {
        uint m_SourceSerialNumber;
        public uint SourceSerialNumber { get { return m_SourceSerialNumber; } set { m_SourceSerialNumber = value; } }

        /// <summary>
        /// Returns null unless the serialized text contains "ArticleDevice". Otherwise every
        /// occurrence of that name and of "ArticleFixDevice" becomes "ArticleBoxDevice" before the
        /// text is read back. BaseNumber is then set from the original's getBaseArticleNumber,
        /// which overrides any value the text carried.
        /// </summary>
        public static ArticleBoxDevice DeepCopy(ArticleDevice original, Type[] possibleTypes)
        {
            ArticleBoxDevice copy = null;
            string strSerialized = "";
            System.Diagnostics.Debug.WriteLine(" --- XMLSerializer.SerializeToXml<ArticleDevice> ---");
            System.Text.Encoding encodingoriginal;
            strSerialized = XMLSerializer.SerializeToXml(original, possibleTypes, out encodingoriginal);
            if (strSerialized.Contains("ArticleDevice")) // Only copy whole device object
            {
                strSerialized = strSerialized.Replace("ArticleDevice", "ArticleBoxDevice");
                if (strSerialized.Contains("ArticleFixDevice"))
                {
                    System.Diagnostics.Debug.WriteLine(" --- Copy <ArticleFixDevice> ---");
                    strSerialized = strSerialized.Replace("ArticleFixDevice", "ArticleBoxDevice");
                }
                System.Diagnostics.Debug.WriteLine(" --- XMLSerializer.DeSerializeFromXml<ArticleBoxDevice> ---");

                copy = XMLSerializer.DeSerializeFromXml<ArticleBoxDevice>(strSerialized, possibleTypes);
                copy.BaseNumber = original.getBaseArticleNumber();
            }
            return copy;
        }
    }
}
