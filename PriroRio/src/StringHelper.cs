/*
 * Reverses strings and wraps them in readable in-memory streams.
 */
using System;
using System.IO;

namespace PriroRio
{
    public class StringHelper
    {
        /// <summary>
        /// Reverses UTF-16 code units, so "abc" becomes "cba"; a null argument throws.
        /// </summary>
        public static string invertCharacters(string strData)
        {
            char[] charArray = strData.ToCharArray();
            char[] charRevers = new char[charArray.Length];

            for (int charCounter = 0; charCounter < charArray.Length; charCounter++)
            {
                charRevers[charCounter] = charArray[charArray.Length - 1 - charCounter];
            }

            return new String(charRevers);
        }

        /// <summary>
        /// Writes s with StreamWriter's default UTF-8 encoding and rewinds the stream to position
        /// 0. The writer is only flushed, because disposing it would close the stream.
        /// </summary>
        public static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    } // public class StringHelper
} // namespace PriroRio
