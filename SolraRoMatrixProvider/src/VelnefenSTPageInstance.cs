using System;
using System.Collections.Generic;
using System.Linq;

using PriroRio;
using PageTypeDefinition;

namespace SolraRoMatrixProvider {
    public partial class VelnefenSt {
        /// <summary>
        /// Builds the page of one "const TYPE NAME = { f0, f1, ... };" declaration of the matrix
        /// file. The class comes from ClassMappingTable; a type it does not map is no page and
        /// gives null. f0 is the lock level and f1 names the identifier text; the fields after
        /// them depend on the class.
        /// </summary>
        protected virtual Page getSpecificPageInstance(string strPageType, string strPageData, FirmwareSettings fwsFirmwareSettings) {
            string strClassName;
            if (!fwsFirmwareSettings.ClassMappingTable.TryGetValue(strPageType, out strClassName)) {
                return null;
            }

            Type tpyPage = Page.getAvailablePageTypes().FirstOrDefault(t => t.Name == strClassName);
            if (null == tpyPage) {
                return null;
            }

            // "{ f0, f1, f2 }": the opening brace becomes the first separator, and the appended
            // comma closes the last field.
            int intIndex = 0;
            string[] strFields = VelnefenSt.splitList(this.getStringValue(strPageData, 0, '{', '}', "", ref intIndex).Replace('{', ',') + ",",
                                                      ',',
                                                      ",",
                                                      " \t\r\n",
                                                      false);

            Page pagObject = (Page)Activator.CreateInstance(tpyPage);
            pagObject.Locklevel(this.getIntLimit(strFields[0]));
            pagObject.Identifier = this.getDictionaryValue(this._dcyTextUnit, strFields[1]);

            if (pagObject is index_pagetyp) {
                index_pagetyp pagIndex = (index_pagetyp)pagObject;
                pagIndex.LowerLimit = this.getIntLimit(strFields[2]);
                pagIndex.UpperLimit = this.getIntLimit(strFields[3]);
                pagIndex.Value = this.getIntLimit(strFields[4]);
                if (pagObject is nummer_pagetyp) {
                    pagObject.Unit = this.getUnitText(strFields[5]);
                }
            } else if (pagObject is float_pagetyp) {
                float_pagetyp pagFloat = (float_pagetyp)pagObject;
                pagFloat.LowerLimit = this.getFloatLimit(strFields[2]);
                pagFloat.UpperLimit = this.getFloatLimit(strFields[3]);
                pagFloat.Value = this.getFloatLimit(strFields[4]);
                pagObject.Unit = this.getUnitText(strFields[5]);
            } else if (pagObject is counter_pagetyp) {
                ((counter_pagetyp)pagObject).MeterReading = strFields[2];
                pagObject.Unit = this.getUnitText(strFields[3]);
            } else if (pagObject is list_pagetyp) {
                // The list holds the names of its entry texts, e.g. "&TXT_OFF[0], &TXT_ON[0]".
                List<string> arlEntries = new List<string>();
                foreach (string strEntry in this.getDictionaryValue(this._dcyTextUnit, strFields[2]).Split(',')) {
                    arlEntries.Add(this.getDictionaryValue(this._dcyTextUnit,
                                                           this.cleanString(strEntry, " \t\r\n{}&".ToCharArray(), new string[] { "[0]" })));
                }
                list_pagetyp pagList = (list_pagetyp)pagObject;
                pagList.IdentifierList = arlEntries.ToArray();
                pagList.Value = this.getIntLimit(strFields[3]);
            } else if (pagObject is text_pagetyp) {
                ((text_pagetyp)pagObject).Value = this.getDictionaryValue(this._dcyTextUnit, strFields[2]);
            }

            return pagObject;
        }

        /// <summary>
        /// The "pre-text unit-text" of a unit key; a key the unit table lacks names the unit text
        /// itself (2.x), and "" when neither holds it.
        /// </summary>
        private string getUnitText(string strUnitKey) {
            string[] strUnits = this.getDictionaryValue(this._dcyUnitTable, this._dcyTextUnit, new string[] { strUnitKey });
            return 0 < strUnits.Length ? strUnits[0].Trim() : (this.getDictionaryValue(this._dcyTextUnit, strUnitKey) ?? "").Trim();
        }
    }
}
