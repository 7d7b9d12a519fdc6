/*
 * Converts objects to and from XML strings, files and streams with XmlSerializer, and reads either
 * the root element name or an AssemblyQualifiedName attribute from an XML document. All the
 * XMLSerializer methods share one static error string, which callers read through LastErrorStatic
 * after a call; most methods catch their exceptions, but loadFromStream rethrows. The file methods
 * open a FileStream, hand it to the stream methods and close it in a finally block. ObjectFromXML
 * reaches the generic DeSerializeFromXml with a runtime Type through reflection on a shared static
 * instance. The file also holds a language-code wrapper and a production state enum.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Resources;
using Maintenance;

namespace PriroRio
{
    /// <summary>
    /// Every static method except loadFromStream and getTypeFromXML clears s_LastError first, so
    /// after one of those calls an empty message means success.
    /// </summary>
    public class XMLSerializer
    {
        /// <summary>
        /// Gives the static ObjectFromXML an instance on which to call the instance method
        /// CallTypedMethod.
        /// </summary>
        private static XMLSerializer s_Dummy = new XMLSerializer();
        private static string s_LastError = "";

        /// <summary>
        /// Finds a public method by name, binds its one generic parameter to t and invokes it. A
        /// name that matches no method gives null, so the next line throws. Invoking a static
        /// target like DeSerializeFromXml ignores the instance.
        /// </summary>
        public object CallTypedMethod(string method, Type t, object[] parameter)
        {
            MethodInfo mi = this.GetType().GetMethod(method);
            return mi.MakeGenericMethod(new Type[1] { t }).Invoke(this, parameter);
        }

        /// <summary>
        /// After a failure this holds the full ex.ToString() text, including the stack trace, or a
        /// short fixed message.
        /// </summary>
        public static string LastErrorStatic()
        {
            return s_LastError;
        }
        public static string SerializeToXml<T>(T value, Type[] tpyPossibleTypes, out System.Text.Encoding encoding)
        {
            string xml = "";
            // Set before the try so the out value is assigned even when serialization throws. On
            // success it becomes the StringWriter's encoding, which is UTF-16.
            encoding = Encoding.Unicode;
            try
            {
                s_LastError = "";
                StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
                // tpyPossibleTypes lists the extra derived types the serializer may meet where a
                // declared base type appears.
                XmlSerializer ser = new XmlSerializer(typeof(T), tpyPossibleTypes);
                ser.Serialize(writer, value);
                encoding = writer.Encoding;
                xml = writer.ToString();
            }
            catch (Exception ex)
            {
                s_LastError = ex.ToString();
            }
            // Returns an empty string on failure, so only LastErrorStatic tells a failure apart
            // from real output.
            return xml;
        }
        public static T DeSerializeFromXml<T>(String xml, Type[] tpyPossibleTypes)
        {
            T returnVal = default(T);
            try
            {
                s_LastError = "";
                // Null or empty input returns default(T) with a message instead of throwing.
                if (!string.IsNullOrEmpty(xml))
                {
                    StringReader reader = new StringReader(xml);
                    XmlSerializer ser = new XmlSerializer(typeof(T), tpyPossibleTypes);
                    returnVal = (T)ser.Deserialize(reader);
                }
                else
                {
                    s_LastError = "XML is empty - can't deserialize!";
                }
            }
            catch (Exception ex)
            {
                s_LastError = ex.ToString();
            }
            return returnVal;
        }

        /// <summary>
        /// objectType chooses the concrete type the XML is read as, while T is only the cast
        /// target. For example, T = object with objectType = typeof(LCID) reads an LCID and returns
        /// it as object.
        /// </summary>
        public static T ObjectFromXML<T>( Type objectType, String xml, Type[] tpyPossibleTypes)
        {
            T returnVal = default(T);
            try
            {
                s_LastError = "";
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources that the document references are not
                // fetched while parsing.
                doc.XmlResolver = null;
                // Parses the string first so that malformed XML fails here and is recorded before
                // any serializer is built.
                doc.LoadXml(xml);
                string strType = doc.DocumentElement.Name;
                // DeSerializeFromXml catches its own errors, so a failed read returns default and
                // leaves that method's message in s_LastError.
                returnVal = (T)s_Dummy.CallTypedMethod("DeSerializeFromXml", objectType, new object[] {xml, tpyPossibleTypes});
            }
            catch (Exception ex)
            {
                s_LastError = ex.ToString();
            }
            return returnVal;
        }


        #region FileHandling

        /// <summary>
        /// Returns an object read from an XML file.
        /// </summary>
        /// <param name="strFilePath">The XML file.</param>
        /// <param name="tpyType">The type of to deserialize.</param>
        /// <returns>A deserialized subject.</returns>
        public static object loadObject(string strFilePath, Type tpyType, Type[] tpyPossibleTypes)
        {
            object objObject = null;
            try
            {
                s_LastError = "";
                // A null tpyType also leads to the "File missing" message, even when the file
                // exists.
                if ((File.Exists(strFilePath)) && (null != tpyType))
                {
                    FileStream fs = null;

                    try
                    {
                        Debug.WriteLine("Load Object from file : " + strFilePath);

                        fs = File.Open(strFilePath, FileMode.Open, FileAccess.Read);
                        // loadFromStream rethrows, so its errors land in the outer catch and the
                        // method returns null.
                        objObject = loadFromStream(fs, tpyType, tpyPossibleTypes);
                    }
                    finally
                    {
                        if (null != fs)
                        {
                            fs.Close();
                        }
                    }
                }
                else
                {
                    s_LastError = "File missing: " + strFilePath;
                }
            }
            catch (System.Exception ex)
            {
                s_LastError = ex.ToString();
            }
            return objObject;
        }

        /// <summary>
        /// Saves a subject to XML.
        /// </summary>
        /// <param name="strFilePath">The XML files path</param>
        /// <param name="objObject">The subject</param>
        /// <param name="tpyType">The subjects type</param>
        /// <returns>The success of the operation</returns>
        public static bool saveObject(string strFilePath, object objObject, Type tpyType, Type[] tpyPossibleTypes)
        {
            bool booReturnValue = false;
            FileStream fs = null;

            try
            {
                s_LastError = "";
                // FileMode.Create truncates an existing file first, so a failed serialization can
                // leave the file empty or partly written.
                fs = File.Open(strFilePath, FileMode.Create, FileAccess.Write);

                booReturnValue = saveToStream(fs, objObject, tpyType, tpyPossibleTypes);

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                s_LastError = ex.ToString();
            }
            finally
            {
                if (null != fs)
                {
                    fs.Close();
                }
            }

            return booReturnValue;
        }

        #endregion FileHandling

        #region StreamHandling

        /// <summary>
        /// Deserializes an subject from an stream.
        /// </summary>
        /// <param name="stmStream">The stream</param>
        /// <param name="tpyType">The subjects type</param>
        /// <returns>The subject object</returns>
        public static object loadFromStream(Stream stmStream, Type tpyType)
        {
            // Passes null so that no extra types are registered.
            return loadFromStream(stmStream, tpyType, null);
        }
        public static object loadFromStream(Stream stmStream, Type tpyType, Type[] tpyPossibleTypes)
        {
            object objObject = null;
            try
            {
                XmlSerializer xsrMySerializer = new XmlSerializer(tpyType, tpyPossibleTypes);
                objObject = Activator.CreateInstance(tpyType);
                objObject = xsrMySerializer.Deserialize(stmStream);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                s_LastError = ex.ToString();
                // Unlike the other methods this one propagates the error, so direct callers must
                // catch it themselves.
                throw ex;
            }
            return objObject;
        }

        /// <summary>
        /// Serializes a subject to an stream.
        /// </summary>
        /// <param name="stmStream">The stream</param>
        /// <param name="objObject">The subject</param>
        /// <param name="tpyType">The subjects type</param>
        /// <returns>The success of the saving operation</returns>
        public static bool saveToStream(Stream stmStream, object objObject, Type tpyType, Type[] tpyPossibleTypes)
        {
            bool booReturnValue = false;

            try
            {
                s_LastError = "";
                XmlSerializer xsrMySerializer = new XmlSerializer(tpyType, tpyPossibleTypes);

                // The stream is neither closed nor rewound here. The caller owns it, as saveObject
                // does.
                xsrMySerializer.Serialize(stmStream, objObject);
                booReturnValue = true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                s_LastError = ex.ToString();
            }

            return booReturnValue;
        }
        #endregion

        /// <summary>
        /// Return the name of the root element of the xml file.
        /// </summary>
        /// <param name="strFilePath">Path to xml file</param>
        /// <returns>Name of the root element</returns>
        public static string getTypeName(string strFilePath)
        {
            string strTypeName = "";
            try
            {
                s_LastError = "";
                XmlDocument docRezept = new XmlDocument();
                docRezept.XmlResolver = null;
                // Loads the whole file to read only the root element's name. The method returns an
                // empty string on failure.
                docRezept.Load(strFilePath);
                strTypeName = docRezept.DocumentElement.Name;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                s_LastError = ex.ToString();
            }

            return strTypeName;
        }

        public static Type getTypeFromXML(string xml)
        {
            Type tpyRet = null;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xml);
                // The root element must carry an AssemblyQualifiedName attribute. If it is
                // missing, Attributes returns null and the resulting exception is caught, so the
                // method returns null.
                string strFullAssemblyClassName = xmlDoc.DocumentElement.Attributes["AssemblyQualifiedName"].Value;
                // Type.GetType returns null rather than throwing when the named type can't be
                // found.
                tpyRet = Type.GetType(strFullAssemblyClassName);
            }
            catch (Exception ex)
            {
                s_LastError = ex.ToString();
            }

            return tpyRet;
        }

    }

    /// <summary>
    /// Wraps a language code as an integer. The parameterless constructor keeps the default value
    /// of 0x407.
    /// </summary>
    public class LCID
    {
        private Int32 m_LCID = 0x407;
        public LCID() { }

        public LCID(Int32 value)
        {
            m_LCID = value;
        }

        /// <summary>
        /// The three listed codes map to the German names shown. Any other value falls back to
        /// base.ToString(), which is the class's full type name.
        /// </summary>
        public override String ToString()
        {
            String strRet = base.ToString();
            switch (m_LCID)
            {
                case 0x407:
                    strRet = "Deutsch";
                    break;

                case 0x40c:
                    strRet = "Französisch";
                    break;

                case 0x409:
                    strRet = "Englisch";
                    break;
            }
            return strRet;
        }

        public Int32 Value
        {
            get
            {
                return m_LCID;
            }
            set
            {
                m_LCID = value;
            }
        }
    }

    /// <summary>
    /// The numbers are set explicitly, so each name keeps the same integer value even if members
    /// are added or reordered; -4 is not used.
    /// </summary>
    public enum ProductionState : int
    {
        DatabaseNotOpen = -6,
        DeviceQueryError = -5,
        DeviceNotInDatabase = -3,
        Unknown = -2,
        Undefined = -1,
        DeviceDataSaved = 0,
        DeviceProduced = 100,
        DeviceRemoved = 200
    }

}
