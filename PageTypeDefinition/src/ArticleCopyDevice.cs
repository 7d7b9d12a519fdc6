/*
 * Turns an ArticleDevice, ArticleFixDevice or ArticleBoxDevice into an ArticleCopyDevice by
 * rewriting the type names in its XMLSerializer text and reading that text back.
 */
using System;
using PriroRio;

namespace PageTypeDefinition
{
    [Serializable]
    public class ArticleCopyDevice : ArticleBoxDevice
    {
        new public static ArticleCopyDevice DeepCopy(ArticleDevice original, Type[] possibleTypes)
        {
            ArticleCopyDevice copy = null;
            string strSerialized = "";
            System.Diagnostics.Debug.WriteLine(" --- XMLSerializer.SerializeToXml<ArticleDevice> ---");
            System.Text.Encoding encodingoriginal;
            strSerialized = XMLSerializer.SerializeToXml(original, possibleTypes, out encodingoriginal);
            // Text that names "ArticleDevice" has all three older type names rewritten. Text that
            // names only "ArticleCopyDevice" is read back unchanged. Any other text is cleared, so
            // the method returns null.
            if (strSerialized.Contains("ArticleDevice")) // Only copy whole device object
            {
                // Replacing "ArticleDevice" first does not disturb the later checks, because
                // "ArticleCopyDevice" contains neither "ArticleFixDevice" nor "ArticleBoxDevice".
                strSerialized = strSerialized.Replace("ArticleDevice", "ArticleCopyDevice");
                if (strSerialized.Contains("ArticleFixDevice"))
                {
                    System.Diagnostics.Debug.WriteLine(" --- Copy <ArticleFixDevice> ---");
                    strSerialized = strSerialized.Replace("ArticleFixDevice", "ArticleCopyDevice");
                }
                if (strSerialized.Contains("ArticleBoxDevice"))
                {
                    System.Diagnostics.Debug.WriteLine(" --- Copy <ArticleBoxDevice> ---");
                    strSerialized = strSerialized.Replace("ArticleBoxDevice", "ArticleCopyDevice");
                }
            }
            else if (strSerialized.Contains("ArticleCopyDevice"))
            {
                System.Diagnostics.Debug.WriteLine(" --- Copy <ArticleCopyDevice> ---");
            }
            else
            {
                strSerialized = "";
            }
            if (!String.IsNullOrEmpty(strSerialized))
            {
                System.Diagnostics.Debug.WriteLine(" --- XMLSerializer.DeSerializeFromXml<ArticleCopyDevice> ---");
                copy = XMLSerializer.DeSerializeFromXml<ArticleCopyDevice>(strSerialized, possibleTypes);
                // The base number always comes from the original's getBaseArticleNumber, replacing
                // whatever the deserialized text carried.
                copy.BaseNumber = original.getBaseArticleNumber();
            }
            return copy;
        }
    }
}
