using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Resources;


namespace PageTypeDefinition
{
    /// <summary>
    /// This class handles localized texts for
    /// PageTypeDefinition by using a singleton pattern
    /// </summary>
    public class Resources
    {
        #region Singleton: use Resources.Instance.method	//
        private static object m_LockCreateInstance = new object();
        private static volatile Resources m_Instance = null;

	    private Resources()
	    {
	    }

        /// <summary>
        /// Double-checked locking. The volatile field lets other threads see only a fully
        /// constructed instance.
        /// </summary>
        public static Resources Instance
	    {
		    get
            {
                if (null == m_Instance)
                {
                    lock (m_LockCreateInstance)
                    {
                        if (null == m_Instance)
                        {
                            m_Instance = new Resources();
                        }
                    }
                }
                return m_Instance;
            }
	    }
	    #endregion

        /// <summary>
        /// Returns for a given ID the corresponding string 
        /// in the preferred language/culture of the current thread.
        /// </summary>
        /// <param name="textID"> Some unique identifier.</param>
        /// <returns>The string in the code-behind assembly/resources</returns>
        public static string Text(string textID)
        {
            // Texts come from the assembly that defines SolraRo.Combination, not from this one.
            return Text(textID, Assembly.GetAssembly(typeof(SolraRo.Combination)));
        }

        /// <summary>
        /// Returns for a given ID the corresponding string 
        /// in the preferred language/culture of the current thread.
        /// </summary>
        /// <param name="textID">Some unique identifier.</param>
        /// <param name="myAssembly">The assembly you need the text from.</param>
        /// <returns>The string in the given assembly/resources</returns>
        public static string Text(string textID, Assembly myAssembly)
        {
            string text = "";
            try
            {
                string asmName = myAssembly.GetName().Name;
                string ressourcesFile = "Text";
                // The resource base name is "<assembly name>.Text", and a new ResourceManager is
                // created on every call.
                System.Resources.ResourceManager myMan = new System.Resources.ResourceManager(asmName + "." + ressourcesFile, myAssembly);
                string theText = myMan.GetString(textID);
                // A missing ID comes back as "# " plus the ID, so it stays visible in the UI. Any
                // exception returns its text instead of throwing.
                text = (null != theText) ? theText : "# " + textID;
            }
            catch (Exception ex)
            {
                text = ex.ToString();
            }
            return text;
        }

        public List<CultureInfo> getSupportedLanguages()
        {
            List<CultureInfo> languages = new List<CultureInfo>();
            string asmName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            // The same resource base name as Text: the assembly name plus "Text".
            string ressourcesFile = "Text";
            System.Resources.ResourceManager myMan = new System.Resources.ResourceManager(asmName + "." + ressourcesFile, System.Reflection.Assembly.GetExecutingAssembly());
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            foreach (CultureInfo c in cultures)
            {
                // tryParents is false, so only cultures with their own resource set are listed.
                ResourceSet resourceSet = myMan.GetResourceSet(c, true, false);
                if (resourceSet != null)
                {
                    // The invariant culture's resources are listed as English.
                    if (c.ToString() != "") // avoid culture-insensitive culture
                        languages.Add(c);
                    else
                        languages.Add(new CultureInfo("en"));
                }
            }
            return languages;
        }

    }
}
