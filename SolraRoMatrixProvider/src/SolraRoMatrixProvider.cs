using System;
using System.Collections.Generic;

using PriroRio;
using PageTypeDefinition;
using Maintenance;

namespace SolraRoMatrixProvider
{
	/// <summary>
	/// Interface for firmware handlers.
	/// </summary>
	public interface ISolraRoMatrix
	{
		/// <summary>
		/// Loads a matrix for a specific firmware.
		/// </summary>
		/// <param name="fwsFirmwareSettings">Firmware settings.</param>
		/// <param name="strBaseDirectory">Base directory.</param>
		/// <param name="intMaxColumns">Columns of matrix.</param>
		/// <param name="intRows">Rows of matrix.</param>
		/// <returns>Matrix as list of pages sorted by X and Y.</returns>
		List<Page> loadFirmwareMatrix(FirmwareSettings fwsFirmwareSettings, string strBaseDirectory, ref int intMaxColumns, ref int intRows);
	}
	
	/// <summary>
	/// Implements loader for velnefen2-typed FW-matrix.
	/// </summary>
    public class VelnefenSt_2 : VelnefenSt
    {
		/// <summary>
		/// Implements loader for velnefen2-typed FW-matrix.
		/// </summary>
        public override List<Page> loadFirmwareMatrix(FirmwareSettings fwsFirmwareSettings, string strBaseDirectory, ref int intMaxColumns, ref int intRows)
        {
            // Any failure is logged and then swallowed. The caller gets whatever list exists at
            // that point, which is empty unless createMatrix has already finished.
            List<Page> lstReturn = new List<Page>(200);

            try
            {
                List<List<string>> matrix;

                // units and text lists are in the same file...
                loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileUnit, _dcyTextUnit, "\nconst unsigned char ", "=", ' ', ";", " [],", @"""", @"\0");
                loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileUnit, _dcyTextUnit, "\nconst textlisten_typ ", "=", ' ', ";", " [],", @"\0");
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Loaded units."));

                // now go for texts - and if any text info is missing, load it here as well.
                loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileText, _dcyTextUnit, "\nconst unsigned char ", "[", '"', @"\", " [],", null);
                loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileText, _dcyTextUnit, "\nconst textlisten_typ ", "[", '{', "}", " ", @"\0");
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Loaded texts."));

                // now go for definitions.
                loadKeyValueListFromFile(strBaseDirectory + fwsFirmwareSettings.FileDefinition, _dcyDefines, "#define ", " ", ' ', "/\n", " ", null);
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Loaded definitions."));

                // now go for matrix structure...
                matrix = getMatrixStructure(strBaseDirectory, fwsFirmwareSettings, '{', '}', '{', '}', '{', '}', " &", null);
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Loaded matrix identifiers."));

                // now page instances.
                var dctPageInstances = getPageInstance(strBaseDirectory, fwsFirmwareSettings, "\nconst ", ' ', '=', ';', " ", null);
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Loaded page instances."));

                // now create page instances according to key-value pairs...
                lstReturn = createMatrix(matrix, dctPageInstances, fwsFirmwareSettings, ref intMaxColumns, ref intRows);
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Successfully matched types to matrix identifiers for device: " + fwsFirmwareSettings.DeviceName + " [" + fwsFirmwareSettings.FirmwareVersionString + "]"));
            }
            catch (Exception ex)
            {
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR, 0, ex.ToString()));
            }

            return lstReturn;
        }
    }
}
