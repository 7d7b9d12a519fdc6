using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;

using Maintenance;
using PriroRio;
using PageTypeDefinition;

using NCalc;

namespace SolraRoMatrixProvider {
    public partial class VelnefenSt : ISolraRoMatrix {
        #region variables
        /// <summary>
        /// States of the character-level scanner in loadKeyValueListFromFile. The scanner moves
        /// through these states in order, past FindValueStart where the key end character opens
        /// the value, and returns to FindKeyStart after each pair.
        /// </summary>
        internal enum KeyValueExtractingStatus {
            FindKeyStart,   //!< Find starting sequence of a new key-value pair.
            FindKeyEnd,     //!< Find end sequence for the received key of key-value pair.
            FindValueStart, //!< Find starting sequence for values for the already received key.
            FindValueEnd        //!< Find end sequence for the values for the already received key.
        };

        /// <summary>
        /// States used by loadBlockListFromFile and splitList: wait for a start marker, then
        /// collect characters until an end character.
        /// </summary>
        internal enum StringExtractingStatus {
            FindStart,  //!< Find start sequence for the string block.
            FindEnd,    //!< Find end sequence for the string block.
        };

        /// <summary>
        /// States of getMatrixStructure. MatrixEndFound also ends the read loop, so only the first
        /// matrix after the identifier is read.
        /// </summary>
        internal enum MatrixProcessingStatus {
            FindMatrixName,     //!< Find name sequence of the matrix.
            FindMatrixStart,    //!< Find starting sequence of a new matrix.
            FindStartRow,       //!< Find starting sequence of a new row.
            FindStartColumn,    //!< Find starting sequence of a new column.
            FindEndColumn,      //!< Find end sequence for the column content.
            MatrixEndFound,     //!< Found end sequence of a new matrix.
        };

        /// <summary>
        /// States of getPageInstance, in this order: type name, page name, page body.
        /// </summary>
        internal enum PageProcessingStatus {
            FindPageTypeNameStart,  //!< Find starting sequence of the page type name.
            FindPageTypeNameEnd,    //!< Find end sequence of the page type name.
            FindPageNameEnd,        //!< Find end sequence of the page name.
            FindPageEnd,            //!< Find end sequence of the page.
        };

        protected class UnitTable {
            public int intDecimalNumber;    //!< Number of decimal places used for calculation.
            public float fltUnitFactor;     //!< Factor value for specific unit.
            public float fltZeroPoint;      //!< Amount of value that needs to be substracted.
            public int intVifOffset;        //!< VIF offset for the unit.
            public int intVifeOffset;       //!< VIFE offset for the unit.
            public string strPreText;       //!< Predefined text that should be put in front of the unit.
            public string strUnitText;      //!< The unit text itself.

            /// <summary>
            /// Parses one unit entry into its seven values. The caller passes the text between the
            /// entry's braces with a trailing comma added, and splitList drops everything before
            /// the first comma. So the leading key field is skipped, and the seven fields after it
            /// fill this object in order.
            /// </summary>
            public UnitTable(string strData) {
                // Start and end are both ',' and the last argument is false, so a comma that
                // closes one field also opens the next one. The appended trailing comma is what
                // closes the last field.
                string[] strResult = VelnefenSt.splitList(strData,
                                                         ',',    // Start character.
                                                         ",",   // List of end characters.
                                                         " ",   // Characters that can be trimmed  from all sides/positions.
                                                         false); // Differentiate between end and start characters.

                // If there are not exactly seven fields, nothing is assigned, and the object keeps
                // zeros and null strings instead of throwing.
                if (null != strResult && strResult.Length == 7) {
                    // The C source writes the factor and zero point with a decimal point, so they
                    // are parsed in the invariant culture.
                    this.intDecimalNumber = int.Parse(strResult[0]);
                    this.fltUnitFactor = float.Parse(strResult[1], CultureInfo.InvariantCulture);
                    this.fltZeroPoint = float.Parse(strResult[2], CultureInfo.InvariantCulture);
                    // Int32Converter is used because it also accepts a hexadecimal "0x" prefix,
                    // which int.Parse does not.
                    this.intVifOffset = (int)new System.ComponentModel.Int32Converter().ConvertFromString(strResult[3]);
                    this.intVifeOffset = (int)new System.ComponentModel.Int32Converter().ConvertFromString(strResult[4]);
                    // "&NAME[0]" names the text NAME.
                    this.strPreText = strResult[5].TrimStart('&').Replace("[0]", "");
                    this.strUnitText = strResult[6].TrimStart('&').Replace("[0]", "");
                }
            }
        };

        // Unit information stored as: [Text Value].  The same [Text Value] is used in the _dcyUnitTable.
        protected Dictionary<string, string> _dcyTextUnit = new Dictionary<string, string>(300);

        // Value information stored as: [Identifier -> Value].
        protected Dictionary<string, string> _dcyDefines = new Dictionary<string, string>(400);

        // Structure that is used for decimal output: [Unit Name <- (Decimal Number, Unit Factor, Zero Point, Pre-text, Unit-text)].
        protected Dictionary<string, UnitTable> _dcyUnitTable = new Dictionary<string, UnitTable>(100);
        #endregion

        #region methods
        public VelnefenSt(){
        }

        /*!
         * Function to load the firmware matrix using all receivable information.
        */
        public virtual List<Page> loadFirmwareMatrix( FirmwareSettings fwsFirmwareSettings,
                                                        string strBaseDirectory,
                                                        ref int intMaxColumns,
                                                        ref int intRows ) {
            // Stays null if any step below throws. The caller then gets null, and intMaxColumns
            // and intRows may already be partly updated.
            List<Page> arlMatrix = null;
            try {
                // The loads below run in a fixed order. _dcyTextUnit and _dcyDefines are filled
                // before the matrix and the page instances are read.
                List<List<string>> arlMatrixStructure = new List<List<string>>();

                // Load all unit types.
                this.loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileUnit,    // File name to open.
                                              this._dcyTextUnit,    // Destination Dictionary in which content should be stored.
                                              "\nconst unsigned char ",    // Start sequence for a new key.
                                              " [",  // List of end character sequences for current key.
                                              '=',  // Start sequence to specify a value.
                                              ";",  // List of end character sequences for a value.
                                              " ",  // Characters that can be trimmed  from all sides/positions.
                                              new string[] { "\"", "\\0", "\""  }   // Used to do a post processing of results, alle matching string will be removed (e.g.\"Unit\"-> Unit).
                                             );

                EventManager.Instance.addEntry( EventDataProvider.getEventData( EventType.INFO,
                                                                                0,
                                                                                "Loaded units." ) );

                // Load all text types.
                this.loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileText,    // File name to open.
                                              this._dcyTextUnit,    // Destination Dictionary in which content should be stored.
                                              "\nconst unsigned char ",    // Start sequence for a new key.
                                              "[",  // List of end character sequences for current key.
                                              '=',  // Start sequence to specify a value.
                                              ";",  // List of end character sequences for a value.
                                              " ",  // Characters that can be trimmed  from all sides/positions.
                                              new string[] { "\""  }   // Used to do a post processing of results, alle matching string will be removed (e.g.\"Unit\"-> Unit).
                                             );

                // Same text file read a second time, now for list declarations. The value starts
                // at '{', and ' ' and '}' are trimmed from both ends.
                this.loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileText,    // File name to open.
                                              this._dcyTextUnit,    // Destination Dictionary in which content should be stored.
                                              "\nconst list_typ ",    // Start sequence for a new key.
                                              "[",  // List of end character sequences for current key.
                                              '{',  // Start sequence to specify a value.
                                              ";",  // List of end character sequences for a value.
                                              " }", // Characters that can be trimmed  from all sides/positions.
                                              null
                                             );

                EventManager.Instance.addEntry( EventDataProvider.getEventData( EventType.INFO,
                                                                                0,
                                                                                "Loaded texts." ) );

                // Load all definitions.
                loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileDefinition,    // File name to open.
                                              this._dcyDefines,   // Destination Dictionary in which content should be stored.
                                              "\n#define ",    // Start sequence for a new key.
                                              " ",  // List of end character sequences for current key.
                                              ' ',  // Start sequence to specify a value.
                                              "//\r",   // List of end character sequences for a value.
                                              " ",  // Characters that can be trimmed  from all sides/positions.
                                              null  // Used to do a post processing of results, alle matching string will be removed (e.g.\"Unit\"-> Unit).
                                             );

                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO,
                                                                                0,
                                                                                "Loaded definitions."));

                // Load all unit tables ({unit,factor,zeropoint,vif,vife,pre-text,unit-text}) that can be used to generate decimal values.
                this.loadUnitTable(strBaseDirectory + fwsFirmwareSettings.FileUnit,    // File name to open.
                                   this._dcyUnitTable,    // Destination Dictionary in which content should be stored.
                                   "const einheit_typ einheit[ANZAHL_EINHEIT] =",    // Start sequence for a new unit block.
                                   ";",  // List of end character sequences for the unit block.
                                   "\r\n{}", // Characters that can be trimmed  from all sides/positions.
                                   null  // Used to do a post processing of results, alle matching string will be removed (e.g.\"Unit\"-> Unit).
                                  );

                // Get matrix structure.
                arlMatrixStructure = this.getMatrixStructure( strBaseDirectory,
                                                        fwsFirmwareSettings,
                                                        '{',    // Matrix start character.
                                                        '}',    // Matrix end character.
                                                        '{',    // Row start character.
                                                        '}',    // Row end character.
                                                        '&',    // Column start character.
                                                        ',',    // Column end character.
                                                        " ",    // Characters that can be trimmed  from all sides/positions.
                                                        null    // Used to do a post processing of results, alle matching string will be removed (e.g.\"Unit\"-> Unit).
                                                       );

                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO,
                                                                                0,
                                                                                "Loaded matrix identifiers."));

                // Load all possibly available page instances.
                Dictionary<string, Page> dctPageType = this.getPageInstance( strBaseDirectory,
                                                                    fwsFirmwareSettings,
                                                                    "\nconst ",    // Page instance starting sequence, e.g. "prog_typ" for MAX.
                                                                    ' ',    // Additional characters that should be accepted as object end.
                                                                    '=',    // Page instance jubstring end identifier.
                                                                    ';',    // Page instance end.
                                                                    " ",    // Characters that can be trimmed  from all sides/positions.
                                                                    null    // Used to do a post processing of results, alle matching string will be removed (e.g.\"Unit\"-> Unit).
                                                                    );

                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO,
                                                                                0,
                                                                                "Loaded page instances."));

                // Pages are placed only after both the grid names and the page definitions are
                // complete, because each grid cell is looked up by name.
                arlMatrix = this.createMatrix(arlMatrixStructure, dctPageType, fwsFirmwareSettings, ref intMaxColumns, ref intRows);
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO,
                                                                                0,
                                                                                "Successfully matched types to matrix identifiers for device: " + fwsFirmwareSettings.DeviceName + " [" + fwsFirmwareSettings.FirmwareVersionString + "]"));
            } catch (Exception e) {
                // All failures end up here. They are logged as exceptions and not rethrown.
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR,
                                                                                0,
                                                                                e.ToString()));
            }
            return arlMatrix;
        }

        /*!
         * Load all key-value pairs from given file using the special content.
        */
        protected virtual void loadKeyValueListFromFile(string strFile,
                                                            Dictionary<string, string> dcyDestination,
                                                            string strKeyStart,
                                                            string strKeyEndList,
                                                            char chrValueStartChar,
                                                            string strValueEndList,
                                                            string strTrimSignList,
                                                            params string[] strRemoveStringList
                                                     ) {
            // Splits a file into key/value pairs with a character state machine. The file must
            // contain strKeyStart; a pair ends only when a value end character is read, so a pair
            // that is not closed at end of file is dropped.
            StreamReader sreData = null;
            KeyValueExtractingStatus enmKeyValueExtractingStatus = KeyValueExtractingStatus.FindKeyStart;
            // The capacity is only a start size. StringBuilder grows, so longer keys and values
            // are kept whole.
            StringBuilder sbdKeyBuilder = new StringBuilder(50);  // 50 max chars for key.
            StringBuilder sbdValueBuilder = new StringBuilder(50); // 50 max chars for value.

            // Convert sequences to char lists.
            char[] chrKeyStart = strKeyStart.ToCharArray();
            // The key end and value end arguments are sets of single characters, not sequences.
            // For example, " [" ends a key at either a space or '['.
            char[] chrKeyEndList = strKeyEndList.ToCharArray();
            char[] chrValueEndList = strValueEndList.ToCharArray();
            char[] chrTrimSignList = strTrimSignList.ToCharArray();

            int intStartSequenceMatchCount = 0;

            try {
                // Open file for read-only.
                sreData = new StreamReader(strFile);

                while (sreData.Peek() >= 0) {
                    // Sequential read access on char level.
                    int intChar = sreData.Read();

                    // Match end sequences for each character and jump to start sequence at content but continue with a specific state.
                    switch (enmKeyValueExtractingStatus) {
                        // Received end sequence for key, so start with new key and add it to key-value dictionary.
                        case KeyValueExtractingStatus.FindKeyStart:
                            // Counts how many characters of the start sequence have matched so
                            // far. The sequence may begin with '\n', so a declaration on the very
                            // first line of a file is not matched.
                            if ((char)intChar == chrKeyStart[intStartSequenceMatchCount]) {
                                intStartSequenceMatchCount++;

                                // Process counter as single key start vairable is given.
                                if (intStartSequenceMatchCount == chrKeyStart.Length) {
                                    enmKeyValueExtractingStatus = KeyValueExtractingStatus.FindKeyEnd;
                                    intStartSequenceMatchCount = 0;
                                }
                            }else{
                                // On a mismatch, the current character is tested again as the
                                // first character of the sequence. This way "\n\nconst" still
                                // matches from the second newline.
                                intStartSequenceMatchCount = 0;
                                if ((char)intChar == chrKeyStart[intStartSequenceMatchCount]) {
                                    intStartSequenceMatchCount++;
                                }
                            }
                            break;

                        // Received key start sequence so now colect all chars until end sequence is reached for key.
                        case KeyValueExtractingStatus.FindKeyEnd:
                            // Every character up to the first key end character belongs to the
                            // key, including a leading space that cleanString trims later. A key
                            // end that is also the value start character opens the value at once,
                            // so "#define A 1" with a single space keeps its value.
                            if (!chrKeyEndList.Contains((char)intChar)) {
                                sbdKeyBuilder.Append((char)intChar);
                            } else {
                                enmKeyValueExtractingStatus = ((char)intChar == chrValueStartChar) ? KeyValueExtractingStatus.FindValueEnd : KeyValueExtractingStatus.FindValueStart;
                            }

                            break;

                        // Received key, now search for value start character.
                        case KeyValueExtractingStatus.FindValueStart:
                            // Everything between the key end and the value start character is
                            // skipped.
                            if ((char)intChar == chrValueStartChar) {
                                enmKeyValueExtractingStatus = KeyValueExtractingStatus.FindValueEnd;
                            }
                            break;

                        // Received value start character so collect all characters until a end sequence is matching.
                        case KeyValueExtractingStatus.FindValueEnd:
                            if (chrValueEndList.Contains((char)intChar)) {
                                // Dictionary.Add throws on a duplicate key. The first value is
                                // kept and the later one is only reported.
                                try {
                                    // Generate key/value using the given chars that can be trimmed from both outer sides and do a post processing to obtain the desired content.
                                    dcyDestination.Add(this.cleanString(sbdKeyBuilder.ToString(),
                                                                          chrTrimSignList,
                                                                          strRemoveStringList
                                                                         ),
                                                    this.cleanString(sbdValueBuilder.ToString(),
                                                                        chrTrimSignList,
                                                                        strRemoveStringList
                                                                       )
                                                  );
                                }catch(System.Exception){
                                    // The key could not be added as it already exists.
                                    EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.WARNING,
                                                                                                   0,
                                                                                                   "Key '" + this.cleanString(sbdKeyBuilder.ToString(),
                                                                                                                                chrTrimSignList,
                                                                                                                                strRemoveStringList
                                                                                                                               ) + "' already exists and is not unique!"));
                                }

                                // The builders must be emptied before the next pair, or the next
                                // key would be appended to this one.
                                sbdKeyBuilder.Length = 0;   // Brute force reset builder, alternative: sbdKeyBuilder.Clear();  <- Not available in .NET 3.5.
                                sbdValueBuilder.Length = 0; // Brute force reset builder, alternative: sbdValueBuilder.Clear();  <- Not available in .NET 3.5.

                                enmKeyValueExtractingStatus = KeyValueExtractingStatus.FindKeyStart;
                            }else{
                                sbdValueBuilder.Append((char)intChar);
                            }
                            break;
                    }
                }
           }finally {
                if (null != sreData) {
                    sreData.Close();
                }
            }
        }

        /// <summary>
        /// Fills dcyUnitTable from the unit block. Each brace pair inside the block becomes one
        /// entry, keyed by its first field.
        /// </summary>
        protected virtual void loadUnitTable(            string strFile,
                                                            Dictionary<string, UnitTable> dcyUnitTable,
                                                            string strBlockStartSequence,
                                                            string strBlockEndList,
                                                            string strTrimSignList,
                                                            string[] strRemoveStringList
                                                            ) {
            // Need to reuse parsing function for block lists, so first get the unit list as plain text.
            string[] arlUnitTableList = this.loadBlockListFromFile(strFile,
                                                                    strBlockStartSequence,
                                                                    strBlockEndList,
                                                                    strTrimSignList,
                                                                    strRemoveStringList
                                                                  );

            int intIndex = 0;
            UnitTable utbUnit = null;
            foreach (string strUnitTable in arlUnitTableList) {
                intIndex = 0;
                // getStringValue leaves intIndex on the closing brace, so the next search starts
                // after the current entry. When no complete pair is found, intIndex is set past
                // the end, which ends this loop.
                while (intIndex < strUnitTable.Length) {
                    // The trailing comma lets the key Substring below always find a comma, and it
                    // also closes the last field for splitList in UnitTable.
                    string strTemp = (this.getStringValue(strUnitTable, intIndex, '{', '}', "", ref intIndex)) + ",";
                    // The key is the text before the first comma, with the opening '{' and blanks
                    // trimmed off.
                    string strKey = this.cleanString(strTemp.Substring(0, strTemp.IndexOf(',', 0)),     // Use first element for key, so skip first {.
                                                    new char[] { '{', ' ' },   // Characters that can be trimmed  from all sides/positions (only { of { 0x01, 0x0F, 1.0, 0.0, 0x00, 0x00, "", &[43]kW }).
                                                    null   // Do not reove anything (replace(2, ""); will not replace with "" but does nothing).
                                                   );
                    utbUnit = new UnitTable(strTemp);
                    // Add throws on a duplicate unit key. That propagates to loadFirmwareMatrix
                    // and aborts the load.
                    dcyUnitTable.Add(strKey, utbUnit);
                }
            }
        }

        /// <summary>
        /// Returns the cleaned text of every block that starts with strBlockStartSequence and ends
        /// at the first character in strBlockEndList. If nothing matches, it returns an empty
        /// array.
        /// </summary>
        protected virtual string[] loadBlockListFromFile(string strFile,
                                                            string strBlockStartSequence,
                                                            string strBlockEndList,
                                                            string strTrimSignList,
                                                            string[] strRemoveStringList
                                                     ) {
            StreamReader sreData = null;
            StringExtractingStatus enmStatus = StringExtractingStatus.FindStart;
            List<string> arlStringList = new List<string>(10);              // 10 is an arbitrary start value.
            StringBuilder bdrString = new StringBuilder(1000);     // 1000 is an arbitrary start value.

            // Convert sequences to char lists.
            char[] chrStartSequence = strBlockStartSequence.ToCharArray();
            char[] chrEndList = strBlockEndList.ToCharArray();

            int intStartSequenceMatchCount = 0;

            // Read file content.
            try {
                // Open file for read-only.
                sreData = new StreamReader(strFile);

                while (sreData.Peek() >= 0) {
                    // Sequential read access on char level.
                    int intChar = sreData.Read();

                    // Match end sequences for each character and jump to start sequence at content but continue with a specific state.
                    switch (enmStatus) {
                        // Received end sequence for key, so start with new key and add it to key-value dictionary.
                        case StringExtractingStatus.FindStart:
                            // Same start-sequence matching as in loadKeyValueListFromFile,
                            // including the retry of the mismatching character.
                            if ((char)intChar == chrStartSequence[intStartSequenceMatchCount]) {
                                intStartSequenceMatchCount++;

                                // Process counter as single key start vairable is given.
                                if (intStartSequenceMatchCount == chrStartSequence.Length) {
                                    enmStatus = StringExtractingStatus.FindEnd;
                                    intStartSequenceMatchCount = 0;
                                }
                            }else{
                                intStartSequenceMatchCount = 0;
                                if ((char)intChar == chrStartSequence[intStartSequenceMatchCount]) {
                                    intStartSequenceMatchCount++;
                                }
                            }
                            break;

                        // Received key start sequence so now colect all chars until end sequence is reached for key.
                        case StringExtractingStatus.FindEnd:
                            // The end marker itself is not stored. Scanning then resumes, looking
                            // for the next full start sequence.
                            if (!chrEndList.Contains((char)intChar)) {
                                bdrString.Append((char)intChar);
                            }else{
                                // Generate a clean string and store it inside a local list.
                                arlStringList.Add(this.cleanString(bdrString.ToString(),
                                                                    strTrimSignList.ToCharArray(),
                                                                    strRemoveStringList
                                                                    ));

                                bdrString.Length = 0;   // Brute force reset builder, alternative: sbdKeyBuilder.Clear();  <- Not available in .NET 3.5.

                                enmStatus = StringExtractingStatus.FindStart;
                            }
                            break;
                    }
                }
            }finally {
                if (null != sreData) {
                    sreData.Close();
                }
            }

            return arlStringList.ToArray();
        }

        /// <summary>
        /// Reads the grid of page names from FileMatrix. Each row becomes one list, with entries in
        /// column order, and each entry is the text between a column start and a column end
        /// character, cleaned.
        /// </summary>
        protected virtual List<List<string>> getMatrixStructure(
                                                      string strBaseDirectory,
                                                      FirmwareSettings fwsFirmwareSettings,
                                                      char chrMatrixStartChar,
                                                      char chrMatrixEndChar,
                                                      char chrRowStartChar,
                                                      char chrRowEndChar,
                                                      char chrColumnStartChar,
                                                      char chrColumnEndChar,
                                                     string strTrimSignList,
                                                     string[] strRemoveStringList
                                                     ) {
            StreamReader sreData = null;
            List<List<string>> mtxList = new List<List<string>>();
            MatrixProcessingStatus enmMatrixProcessingStatus = MatrixProcessingStatus.FindMatrixName;
            StringBuilder bdrString = new StringBuilder(50);// 50 is an arbitrary start value.
            char[] chrTrimSignList = strTrimSignList.ToCharArray();
            // Starts at -1 so that the first row start moves it to 0.
            int intRowIndex = -1; // Dont know the number of rows to begin with, 
            int intColumnIndex = 0;
            // Read file content.
            try {
                // Open file for read-only.
                sreData = new StreamReader(strBaseDirectory + fwsFirmwareSettings.FileMatrix);

                int intIdentifierMatchCount = 0;
                // Reading stops at the end of the matrix, even if the file continues.
                while (sreData.Peek() >= 0 && enmMatrixProcessingStatus != MatrixProcessingStatus.MatrixEndFound) {
                    // Sequential read access on char level.
                    int intChar = sreData.Read();

                    // Match end sequences for each character and jump to start sequence at content but continue with a specific state.
                    switch (enmMatrixProcessingStatus) {
                        // Find keyword.
                        case MatrixProcessingStatus.FindMatrixName:
                            // Finds IdentifierMatrix with the same retry on mismatch as the other
                            // scanners. From this point on, only the first matrix start character
                            // is awaited.
                            if ((char)intChar == fwsFirmwareSettings.IdentifierMatrix[intIdentifierMatchCount]) {
                                intIdentifierMatchCount++;

                                // Check if counter reached the size of the keyword, if yes start searching for the matrix start.
                                if (intIdentifierMatchCount == fwsFirmwareSettings.IdentifierMatrix.Length) {
                                    enmMatrixProcessingStatus = MatrixProcessingStatus.FindMatrixStart;
                                }
                            }else{
                                intIdentifierMatchCount = 0;
                                if ((char)intChar == fwsFirmwareSettings.IdentifierMatrix[intIdentifierMatchCount]) {
                                    intIdentifierMatchCount++;
                                }
                            }
                            break;

                        // Find start of matrix definition.
                        case MatrixProcessingStatus.FindMatrixStart:
                            if ((char)intChar == chrMatrixStartChar) {
                                enmMatrixProcessingStatus = MatrixProcessingStatus.FindStartRow;
                            }
                            break;

                        // Find start of row.
                        case MatrixProcessingStatus.FindStartRow:
                            // The row start is checked before the matrix end. A '{' opens a row,
                            // and a '}' while waiting for a row closes the matrix.
                            if ((char)intChar == chrRowStartChar) {
                                intColumnIndex = 0;
                                intRowIndex++;
                                // intRowIndex always equals the current count, so this Insert
                                // works as an append.
                                mtxList.Insert(intRowIndex, new List<string>());
                                enmMatrixProcessingStatus = MatrixProcessingStatus.FindStartColumn;
                            }

                            if ((char)intChar == chrMatrixEndChar) {
                                enmMatrixProcessingStatus = MatrixProcessingStatus.MatrixEndFound;
                            }
                            break;

                        // Find start of column.
                        case MatrixProcessingStatus.FindStartColumn:
                            // Characters between column entries other than these two are ignored,
                            // so blanks and line breaks may appear there.
                            if ((char)intChar == chrColumnStartChar) {
                                enmMatrixProcessingStatus = MatrixProcessingStatus.FindEndColumn;
                            }

                            // Optional characters, so skip them.
                            if ((char)intChar == chrRowEndChar) {
                                enmMatrixProcessingStatus = MatrixProcessingStatus.FindStartRow;
                            }
                            break;

                        // Process column.
                        case MatrixProcessingStatus.FindEndColumn:
                            // An entry is stored only when its column end character is read.
                            // Characters up to then, including a row end, are part of the entry.
                            if ((char)intChar != chrColumnEndChar) {
                                bdrString.Append((char)intChar);
                            }else{
                                mtxList[intRowIndex].Insert(intColumnIndex, this.cleanString(bdrString.ToString(),
                                                                                                chrTrimSignList,
                                                                                                strRemoveStringList
                                                                                               ));
                                bdrString.Length = 0;   // Brute force reset builder, alternative: .Clear();
                                intColumnIndex++;

                                enmMatrixProcessingStatus = MatrixProcessingStatus.FindStartColumn;
                            }
                            break;

                        // Exit loop as matrix end specified.
                        case MatrixProcessingStatus.MatrixEndFound:
                            break;
                    }
                }
            }finally{
                if (null != sreData) {
                    sreData.Close();
                    sreData.Dispose();
                }
            }
            return mtxList;
        }

        /// <summary>
        /// Reads page definitions from FileMatrix, the same file as the grid. Each definition is
        /// "const &lt;type&gt; &lt;name&gt; = &lt;body&gt;;". The result maps the page name to the
        /// object built from its type and body.
        /// </summary>
        protected virtual Dictionary<string, Page> getPageInstance(
                                              string strBaseDirectory,
                                              FirmwareSettings fwsFirmwareSettings,
                                              string strPageTypeNameStart,
                                              char chrPageTypeNameEndChar,
                                              char chrPageNameEndChar,
                                              char chrPageEndChar,
                                              string strTrimSignList,
                                              string[] strRemoveStringList
                                              ) {
            StreamReader sreData = null;
            Dictionary<string, Page> dcyPageList = new Dictionary<string, Page>();
            PageProcessingStatus enmPageProcessingStatus = PageProcessingStatus.FindPageTypeNameStart;
            StringBuilder bdrString = new StringBuilder(50);// 50 is an arbitrary start value.
            char[] chrPageTypeNameStart = strPageTypeNameStart.ToCharArray();
            char[] chrTrimSignList = strTrimSignList.ToCharArray();
            string strPageType = "";
            string strPage = "";

            // Read file content.
            int intListIndex = 0;
            try {
                // Open file for read-only.
                sreData = new StreamReader(strBaseDirectory + fwsFirmwareSettings.FileMatrix);

                while (sreData.Peek() >= 0) {
                    // Sequential read access on char level.
                    int intChar = sreData.Read();

                    // Match end sequences for each character and jump to start sequence at content but continue with a specific state.
                    switch (enmPageProcessingStatus) {
                        // Find page type name.
                        case PageProcessingStatus.FindPageTypeNameStart:
                            // Same start-sequence matching with retry as the other scanners.
                            if ((char)intChar == chrPageTypeNameStart[intListIndex]) {
                                intListIndex++;
                                if (intListIndex == chrPageTypeNameStart.Length) {
                                    enmPageProcessingStatus = PageProcessingStatus.FindPageTypeNameEnd;
                                }
                            }else{
                                intListIndex = 0;
                                if ((char)intChar == chrPageTypeNameStart[intListIndex]) {
                                    intListIndex++;
                                }
                            }
                            break;

                        case PageProcessingStatus.FindPageTypeNameEnd:
                            // The type name ends at the first chrPageTypeNameEndChar, so the text
                            // collected before it forms the type.
                            if ((char)intChar == chrPageTypeNameEndChar) {
                                strPageType = this.cleanString(bdrString.ToString(),
                                                                chrTrimSignList,
                                                                strRemoveStringList
                                                               );
                                bdrString.Length = 0; // Brute force reset builder, alternative: .Clear();

                                enmPageProcessingStatus = PageProcessingStatus.FindPageNameEnd;
                            }else{
                                bdrString.Append((char)intChar);
                            }
                            break;

                        // Find page name.
                        case PageProcessingStatus.FindPageNameEnd:
                            // The page name is everything up to chrPageNameEndChar, cleaned, so
                            // blanks around it are dropped.
                            if ((char)intChar == chrPageNameEndChar) {
                                strPage = this.cleanString(bdrString.ToString(),
                                                                chrTrimSignList,
                                                                strRemoveStringList
                                                               );
                                bdrString.Length = 0; // Brute force reset builder, alternative: .Clear();
                                enmPageProcessingStatus = PageProcessingStatus.FindPageEnd;
                            }else{
                                bdrString.Append((char)intChar);
                            }
                            break;

                        // Collect all data for a page.
                        case PageProcessingStatus.FindPageEnd:
                            // The body runs up to the first chrPageEndChar, so a body with that
                            // character inside is cut short there.
                            if ((char)intChar == chrPageEndChar) {
                               // Add throws if the same page name occurs twice.
                               dcyPageList.Add(strPage, this.getSpecificPageInstance(strPageType, bdrString.ToString(), fwsFirmwareSettings));
                               // Resets the start-sequence match so the next definition is
                               // searched for from scratch.
                               intListIndex = 0;
                                bdrString.Length = 0; // Brute force reset builder, alternative: .Clear();
                                enmPageProcessingStatus = PageProcessingStatus.FindPageTypeNameStart;
                            }else{
                                bdrString.Append((char)intChar);
                            }
                            break;
                    }
                }
            }finally {
                if (null != sreData) {
                    sreData.Close();
                    sreData.Dispose();
                }
            }
            return dcyPageList;
        }

        /// <summary>
        /// Maps each grid cell to its page object and records the cell position on it. Cells equal
        /// to PageToIgnore are skipped silently, and names with no definition are logged and
        /// skipped.
        /// </summary>
        protected virtual List<Page> createMatrix(
                           List<List<string>> arlMatrixStructure,
                            Dictionary<string, Page> dtyPageType,
                            FirmwareSettings fwsFirmwareSettings,
                            ref int intMaxColumns,
                            ref int intRows
                            ) {
            List<Page> arlMatrix = new List<Page>(50);  // 50 is an arbitrary start value.
            Page pagObject = null;

            for (int intRow = 0; intRow < arlMatrixStructure.Count; intRow++) {
                for (int intColumn = 0; intColumn < arlMatrixStructure[intRow].Count; intColumn++) {
                    if (arlMatrixStructure[intRow][intColumn] != fwsFirmwareSettings.PageToIgnore) {
                        // The same Page instance is returned for a name that fills several cells.
                        // It is added once per cell, but it keeps only the last Row and Column set
                        // here.
                        if (dtyPageType.TryGetValue(arlMatrixStructure[intRow][intColumn], out pagObject) && null != pagObject) {
                            pagObject.Row = intRow;
                            pagObject.Column = intColumn;
                                arlMatrix.Add(pagObject);

                                // This records the largest zero-based column index, not a column
                                // count; for example, three columns give 2. It is only raised,
                                // never lowered, so the caller's initial value counts.
                                if( intMaxColumns < intColumn ){
                                    intMaxColumns = intColumn;
                                }
                        }else{
                            EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR,
                                                                                            0,
                                                                                            "Page [" + intRow.ToString() + "|" + intColumn.ToString() + "] unavailable: " + arlMatrixStructure[intRow][intColumn]));
                        }
                    }
                }
            }

            // Counts every grid row, including rows whose cells were all ignored or unavailable.
            intRows = arlMatrixStructure.Count;

            return arlMatrix;
        }

        /*!
         * Removes all characters that can be trimmed from start and end and and remove all words that should be excluded in string.
        */
        protected virtual string cleanString(string strData,
                                                char[] chrTrimSignList,
                                                string[] strRemoveStringList) {
            // Trimming happens first and removal second. Text left at the ends after a removal is
            // not trimmed again.
            StringBuilder sbdString = new StringBuilder(strData.Trim(chrTrimSignList));
            if (null != strRemoveStringList) {
                foreach (string strTemp in strRemoveStringList) {
                    sbdString.Replace(strTemp, "");
                }
            }
            return sbdString.ToString();
        }

        /// <summary>
        /// Returns the text from the first chrStartSign up to, but not including, the next
        /// chrEndSign, starting at intOffset. The start sign itself is kept; for example, "{a,b}"
        /// gives "{a,b".
        /// </summary>
        protected virtual string getStringValue(    string strPageData,
                                                    int intOffset,
                                                    char chrStartSign,
                                                    char chrEndSign,
                                                    string strTrim,
                                                    ref int intIndex) {
            string strData = "";
            int intLocalIndex = intOffset;
            int intStartIndex = -1;
            bool bolDataComplete = false;
            while (intLocalIndex < strPageData.Length && !bolDataComplete) {
                // The end sign counts only after a start sign has been seen. A leading end sign is
                // skipped.
                if (strPageData[intLocalIndex] == chrEndSign && intStartIndex >= 0) {
                    strData = (strPageData.Substring(intStartIndex, (intLocalIndex - intStartIndex))).Trim(strTrim.ToCharArray());
                    bolDataComplete = true;
                }

                if (strPageData[intLocalIndex] == chrStartSign && intStartIndex < 0) {
                    intStartIndex = intLocalIndex;
                }

                intLocalIndex++;
            }

            // When no complete pair is found, the result is empty and intIndex points past the end
            // of the string, so loops driven by it stop.
            if (!bolDataComplete) {
                intIndex = strPageData.Length + 1;
            }else{
                // Points at the end sign, which is the last character consumed.
                intIndex = intLocalIndex - 1;
            }

            return strData;
        }

        protected virtual string getDictionaryValue(Dictionary<string, string> dcyData,
                                                        string strIdentifier
                                                        ) {
            // TryGetValue sets strData to null when the key is missing, so a missing identifier
            // returns null, not an empty string.
            string strData = "";

            if (dcyData.TryGetValue(strIdentifier, out strData)) {
                // Trim always blanks from all sides.
                strData = strData.Trim(" ".ToCharArray());
            }

            return strData;
        }

        /// <summary>
        /// Looks up each identifier and returns the results in the same order. Missing identifiers
        /// give null entries.
        /// </summary>
        protected virtual string[] getDictionaryValue(Dictionary<string, string> dcyData,
                                                        string[] strIdentifierList
                                                        ) {
            List<string> arlValues = new List<string>(5);
            foreach (string strIdentifier in strIdentifierList) {
                arlValues.Add(this.getDictionaryValue(dcyData, strIdentifier));
            }

            return arlValues.ToArray();
        }

        /// <summary>
        /// Builds "pre-text unit-text" for each identifier found in the unit table, using the text
        /// dictionary. Identifiers without a unit table entry are skipped, so the result can be
        /// shorter than the input.
        /// </summary>
        protected virtual string[] getDictionaryValue(Dictionary<string, UnitTable> dcyUnitTable,
                                                        Dictionary<string, string> dcyData,
                                                        string[] strIdentifierList
                                                        ) {
            List<string> arlValues = new List<string>(20);
            string strPreText, strUnitText;
            UnitTable utbTemp;

            foreach (string strIdentifier in strIdentifierList) {
                if (dcyUnitTable.TryGetValue(strIdentifier, out utbTemp)) {
                    strPreText = this.getDictionaryValue(dcyData, utbTemp.strPreText);
                    strUnitText = this.getDictionaryValue(dcyData, utbTemp.strUnitText);
                    arlValues.Add(strPreText + " " + strUnitText);
                }
            }

            return arlValues.ToArray();
        }

        /// <summary>
        /// Evaluates a limit expression after its definitions are substituted. It returns 0 and
        /// logs the error if the text cannot be evaluated or parsed.
        /// </summary>
        protected virtual float getFloatLimit(string strValue) {
            float fltValue = 0;

            try {
                // Decimal commas become dots so that NCalc reads them as decimal points.
                string strResultLocal = this.replaceDefinitionWithValue(strValue).Replace(",", ".");
                // A leading '+' is removed before evaluation, and the result is parsed with the
                // invariant culture after the same comma replacement.
                fltValue = float.Parse(new NCalc.Expression(
                                            (strResultLocal.Length > 0 && strResultLocal[0] == '+') ? strResultLocal.Remove(0, 1) : strResultLocal
                                        ).Evaluate().ToString().Replace(",", "."),
                                        NumberStyles.Float,
                                        CultureInfo.InvariantCulture.NumberFormat);

            }catch(Exception e) {
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR,
                                                                                0,
                                                                                e.ToString()));
            }
            return fltValue;
        }

        /// <summary>
        /// Returns 0 and logs the error if the expression fails or if the boxed result is not an
        /// Int32, because the unboxing cast requires that exact type.
        /// </summary>
        protected virtual int getIntLimit(string strValue) {
            int intValue = 0;

            try {
                intValue = (int)(new DataTable().Compute(this.replaceDefinitionWithValue(strValue), null));
            }catch(Exception e) {
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR,
                                                                                0,
                                                                                e.ToString()));
            }

            return intValue;
        }

        /*!
         * Cascade the definitions based on the dependendy inside the string (e.g. LIM_3000_DATEN
         * is defined as LIM_0 + LIM_3000 which is finally defined as 0 + 3000.
         *
         * In other words remove all symbols that are no numbers.
        */
        protected virtual string replaceDefinitionWithValue(string strExpression) {
            // Longest names first, so a name that starts another one does not cut it, and each
            // name is replaced by its own expanded value.
            string strExpressionLocal = strExpression;

            foreach (KeyValuePair<string, string> kvpTemp in this._dcyDefines.OrderByDescending(kvp => kvp.Key.Length)) {
                if (strExpressionLocal.Contains(kvpTemp.Key)) {
                        strExpressionLocal = strExpressionLocal.Replace(kvpTemp.Key, this.replaceDefinitionWithValue(kvpTemp.Value));
                }
            }

            return strExpressionLocal;
        }

        /// <summary>
        /// Splits strContent into the pieces between a start character and an end character. Text
        /// before the first start character, and text after the last end character, is dropped.
        /// </summary>
        protected static string[] splitList(string strContent,
                                              char chrStartChar,
                                              string strEndCharList,
                                              string strTrim,
                                              bool bolIgnoreEndEqualStart = true
                                              ) {
            List<string> arlData = new List<string>(5);
            StringBuilder sbdData = new StringBuilder(20);
            char[] chrEndChar = strEndCharList.ToCharArray();
            VelnefenSt.StringExtractingStatus enmStatus = VelnefenSt.StringExtractingStatus.FindStart;

            // With bolIgnoreEndEqualStart true, each end character returns to waiting for a new
            // start character. With false, an end character that equals the start character keeps
            // collecting, so a single separator both closes one piece and opens the next.
            foreach (char chrChar in strContent) {
                switch (enmStatus) {
                    case VelnefenSt.StringExtractingStatus.FindStart:
                        if (chrChar == chrStartChar) {
                            enmStatus = VelnefenSt.StringExtractingStatus.FindEnd;
                        }
                        break;

                    case VelnefenSt.StringExtractingStatus.FindEnd:
                        if (!chrEndChar.Contains(chrChar)) {
                            sbdData.Append(chrChar);
                        }else{
                            // Each piece is trimmed on its own. An empty piece between two
                            // separators is kept as an empty string.
                            arlData.Add(sbdData.ToString().Trim(strTrim.ToCharArray()));
                            sbdData.Length = 0; // Brute force reset builder, alternative: .Clear();

                            if (bolIgnoreEndEqualStart || (!bolIgnoreEndEqualStart && chrChar != chrStartChar)) {
                                enmStatus = VelnefenSt.StringExtractingStatus.FindStart;
                            }
                        }
                        break;
                }
            }
            return arlData.ToArray();
        }
        #endregion
    }
}
