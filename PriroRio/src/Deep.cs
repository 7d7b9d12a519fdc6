using System;
using System.IO;
using System.Diagnostics;

namespace PriroRio
{
    /// <summary>
    /// Deep copy utility class that uses XmlSerialization to serialize, copy, and deserialize objects of type T
    /// </summary>
    public static class Deep
    {
        /// <summary>
        /// Clone an object of type T with all underlying fields and fields' fields
        /// </summary>
        /// <typeparam name="T">Type of the object to clone</typeparam>
        /// <param name="original">Instance of original object T to deep copy</param>
        /// <returns>Deep copy of original parameter object instance</returns>
        public static T Copy<T>(T original, Type[] tpyPossibleTypes) where T : class
        {
            // The copy is an XML round trip, so only what the serializer writes survives. The
            // runtime type of original is used, so a derived instance comes back derived, and a
            // null original throws.
            T objtemp = default(T);
            MemoryStream msWrite = null;
            try
            {
                try
                {
                    if (!XMLSerializer.saveToStream(msWrite = new MemoryStream(), original, original.GetType(), tpyPossibleTypes))
                    {
                        throw new InvalidOperationException(XMLSerializer.LastErrorStatic());
                    }
                    // Writing leaves the position at the end of the stream. It must be rewound
                    // before reading back.
                    msWrite.Seek(0, SeekOrigin.Begin);

                    objtemp = (T)XMLSerializer.loadFromStream(msWrite, original.GetType(), tpyPossibleTypes);
                }
                catch (Exception exp)
                {
                    Debug.WriteLine(exp.ToString());
                    throw exp;
                }
            }
            finally
            {
                if (msWrite != null)
                {
                    msWrite.Flush();
                    msWrite.Close();
                    msWrite.Dispose();
                }
            }
            return objtemp;
        }
    }
}
