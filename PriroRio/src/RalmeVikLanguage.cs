/*
 * Looks up localized texts by id in the executing assembly's embedded resources through one lazily
 * created shared instance, and falls back to the id itself whenever no text is found.
 */
using System;
using System.Reflection;
using System.Resources;

namespace PriroRio
{
    public class RalmeVikLanguage
    {
        private RalmeVikLanguage()
        {
        }

        /// <summary>
        /// Volatile, so a thread that skips the lock in Instance sees a fully constructed object.
        /// </summary>
        private static volatile RalmeVikLanguage _dmlLanguage = null;

        private static object _objSyncRoot = new Object();

        public static RalmeVikLanguage Instance
        {
            get
            {
                if (_dmlLanguage == null)
                {   
                    lock (_objSyncRoot)
                    {
                        // The second null check under the lock stops two threads that both passed
                        // the first check from creating two instances.
                        if (_dmlLanguage == null)
                        {
                            _dmlLanguage = new RalmeVikLanguage();
                        }
                    }
                }

                return _dmlLanguage;
            }
        }

        public string getString(string id)
        {   
            string result = id;

            try
            {
                if ((null != id) && (0 < id.Length))
                {
                    string strAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    string strNameSpace = MethodBase.GetCurrentMethod().DeclaringType.Namespace;
                    // The resource base name is the assembly name plus this class's namespace, so
                    // an assembly named App gives "App.PriroRio". A new ResourceManager is built
                    // on every call.
                    string strSource = strAssemblyName + "." + strNameSpace;

                    ResourceManager rm = new ResourceManager(strSource, Assembly.GetExecutingAssembly());

                    // Keys are looked up upper-cased and trimmed, so " title " and "Title" both
                    // find TITLE.
                    string strText = rm.GetString(id.ToUpperInvariant().Trim());
                    if ((null == strText) || (strText.Length < 1))
                    {
                        result = id;
                    }
                    else
                    {
                        result = strText;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a missing resource set, returns the id unchanged, just as
                // a null or empty id or a missing or empty text does.
                result = id;
            }

            return result;
        }
    }
}
