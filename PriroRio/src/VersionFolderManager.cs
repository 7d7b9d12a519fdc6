using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace PriroRio
{
    /// <summary>
    /// This static class helps with the versioning structure in the matrix data folder project structure
    /// </summary>
    public static class VersionFolderManager
    {
        #region Non-Instance Methods


        /// <summary>
        /// Returns the folder path plus the file name for the newest version folder not above
        /// vsnVersion that holds the file, or null. With folders 1.0, 1_2 and 2.0 and a request of
        /// 1.5, 1.2 is chosen if it has the file, otherwise 1.0.
        /// </summary>
        public static string getAppropriateFullyQuailifedFile(string strBasePath, string strFileName, Version vsnVersion)
        {

            string strAppropriateFullyQuailifedFile = null;
            Dictionary<Version, string> dicVersionAndPathList = loadFolderVersionDictionary(strBasePath);

            Version vsnUseFolder = getBestMatch(dicVersionAndPathList, strFileName, vsnVersion);
            // The no-match result 99.99.99 fails this check unless a folder of that name exists,
            // which leaves null.
            if (dicVersionAndPathList.ContainsKey(vsnUseFolder))
            {
                strAppropriateFullyQuailifedFile = dicVersionAndPathList[vsnUseFolder] + strFileName;
            }

            return strAppropriateFullyQuailifedFile;
        }

        ///<summary>
        ///Creates a Dictionary of the Version Numbers matched to the Full Path
        ///of each direct subdirectory of the base path
        ///whose name is a version number
        ///</summary>
        ///
        /// <returns>Dictionary (Version as key) & (Full Path as value)</returns> 
        ///<param name="strBasePath">Full Path that is the root Directory to search from</param>
        private static Dictionary<Version, string> loadFolderVersionDictionary(string strBasePath)
        {
            Dictionary<Version, string> dicVersionAndPathForTargetFile = new Dictionary<Version, string>(5);
            Version vsnTemp;
            string strTemp;
            foreach (string SubFolderFullyQualified in Directory.EnumerateDirectories(strBasePath))
            {

                strTemp = new DirectoryInfo(SubFolderFullyQualified).Name;

                // Underscores count as separators, so folder "1_5_4" maps to 1.5.4. Names that do
                // not parse, including single numbers like "7", are skipped.
                strTemp = strTemp.Trim().Replace("_", ".");

                //Use the Version.TryParse to validate the folder names are indeed version numbers
                if (Version.TryParse(strTemp, out vsnTemp))
                {
                    // Two folders that parse to the same version, such as "1.2" and "1_2", make
                    // Add throw. The trailing backslash lets the file name be appended directly.
                    dicVersionAndPathForTargetFile.Add(vsnTemp, SubFolderFullyQualified + @"\");
                }
            }

            return dicVersionAndPathForTargetFile;
        }

        /// <summary>
        /// Matches the versions with the path, and gets the proper path to use for the matrix
        /// </summary>
        /// <param name="dicVersionAndPathList">Dictionary of the versions and the paths to look in</param>
        /// <param name="strFileName">The name of the file to find</param>
        /// <param name="vsnVersion">The maximum version to use</param>
        /// <returns>The highest version not above vsnVersion whose folder holds the file, otherwise 99.99.99</returns>
        private static Version getBestMatch(Dictionary<Version, string> dicVersionAndPathList, string strFileName, Version vsnVersion)
        {
            Version vsnReturn = new Version(99, 99, 99);
            List<Version> lstSortedList = dicVersionAndPathList.Keys.ToList();
            // Missing parts compare as -1, so folder 1.2.0 ranks above a request of 1.2 and is
            // passed over.
            lstSortedList.Sort();
            int i = lstSortedList.Count - 1;

            //Scroll down to the newest version that is not above the requested one and holds the file
            while (i >= 0 && (lstSortedList[i] > vsnVersion || !File.Exists(dicVersionAndPathList[lstSortedList[i]] + strFileName)))
                i--;

            if (i >= 0 && i < dicVersionAndPathList.Count)
            {
                vsnReturn = lstSortedList[i];
            }
            return vsnReturn;
        }

        #endregion
    }
}
