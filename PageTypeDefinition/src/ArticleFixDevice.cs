/*
 * Turns an ArticleDevice into an ArticleFixDevice through XMLSerializer text in which
 * "ArticleDevice" is renamed. Its base article number is simply its own stored BaseNumber.
 */
using System;
using PriroRio;

namespace PageTypeDefinition
{
    [Serializable]
    public class ArticleFixDevice : ArticleDevice
    {
        public ArticleFixDevice()
        {
            // The parameterless constructor starts with article number 0.
            Number = 0;
        }

        public ArticleFixDevice(uint articleNumber, ArticleDevice baseDevice)
        {
            Number = articleNumber;
            System.Windows.Forms.MessageBox.Show("How to copy base class part?", "Not implemented!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

        public static ArticleFixDevice DeepCopy(ArticleDevice original, Type[] possibleTypes)
        {
            ArticleFixDevice copy = null;
            string strSerialized = "";
            System.Diagnostics.Debug.WriteLine(" --- XMLSerializer.SerializeToXml<ArticleDevice> ---");
            System.Text.Encoding encodingoriginal;
            strSerialized = XMLSerializer.SerializeToXml(original, possibleTypes, out encodingoriginal);
            // Text without "ArticleDevice" is not converted, and the method returns null.
            if (strSerialized.Contains("ArticleDevice")) // Only copy whole device object
            {
                strSerialized = strSerialized.Replace("ArticleDevice", "ArticleFixDevice");
                System.Diagnostics.Debug.WriteLine(" --- XMLSerializer.DeSerializeFromXml<ArticleFixDevice> ---");

                copy = XMLSerializer.DeSerializeFromXml<ArticleFixDevice>(strSerialized, possibleTypes);
                // Setting the base number after deserialization makes the copy's
                // getBaseArticleNumber, which returns BaseNumber, report the same number as the
                // original.
                copy.BaseNumber = original.getBaseArticleNumber();
            }
            return copy;
        }

        public override uint getBaseArticleNumber()
        {
            return BaseNumber;
        }
    }
}
