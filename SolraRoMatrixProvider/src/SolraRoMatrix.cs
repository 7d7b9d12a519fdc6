/*
 * Holds one device's page matrix, its firmware settings and named references to single pages, and
 * loads or saves that device as XML. loadDevice deserializes the project file's FirmwareSettings
 * and picks a matrix loader from the device name and firmware version. The loader fills Matrix,
 * MaxColumns and Rows. Cell then searches those pages, and their nested page lists, for a row and
 * column, so it finds nothing until a matrix has been loaded. Errors are never thrown to the
 * caller: they are logged through EventManager or kept in the LastError strings.
 */
using System;
using System.Collections.Generic;
using System.IO;

using PriroRio;
using PageTypeDefinition;
using Maintenance;

namespace SolraRoMatrixProvider
{
	/// <summary>
	/// Represents velnefen st device.
	/// </summary>
	[Serializable()]
	public class RalmeVik: IMatrix
	{
        #region Members

        /// <summary>
        /// Written only by the catch in Cell. It starts empty and nothing here resets it, so after
        /// one failed lookup it keeps that message through later successful calls.
        /// </summary>
        private string m_LastError = "";
        private FirmwareSettings _fwsFirmwareSettings = null;
		/// <summary>
		/// Stays null until loadDevice assigns a loader's result; while it is null, every Cell call
		/// returns null.
		/// </summary>
		private List<Page> _arlMatrix = null;
		private Page _pgaHeatCarrier = null;
		private Page _pgaImpulseValue = null;
		private Page _pgaMountingLine = null;
		private Page _pgaHeatSensor = null;
		private Page _pgaMBusChannel = null;
		private Page _pgaMBusInfoLayerPage = null;
		private Page _pgaPrimaryAddress = null;
		private Page _pgaSecondaryAddress = null;
		private Page _pgaMBusBaudRate = null;
		private Page _pgaBACnetInfoLayerPage = null;
		private Page _pgaBACnetAddress = null;
		private Page _pgaBACnetDIN = null;
		private Page _pgaTimeDat = null;
		private Page _pgaInputsInfopage = null;
		private Page _pgaInputsSTA = null;
		private Page _pgaOutputsInfopage = null;
		private Page _pgaOutputsFct = null;
		private Page _pgaOutputsAct = null;
		private Page _pgaOutputsSTA = null;
		private Page _pgaIOutInfopage = null;
		private Page _pgaIOutFct = null;
		private Page _pgaIOutDo = null;
		private Page _pgaModbusInfopage = null;
		private Page _pgaModbusAdr = null;
		private Page _pgaModbusBau = null;
		private Page _pgaModbusPar = null;
		private Page _pgaN2BusInfopage = null;
		private Page _pgaN2BusAdr = null;
		private Page _pgaConfigLoc = null;
		private Page _pgaSystemFW = null;
		private Page _pgaAccessCounter1 = null;
		private Page _pgaAccessCounter2 = null;
		private Page _pgaAccessCounter3 = null;
		/// <summary>
		/// MaxColumns and Rows keep their default of 0 when loadDevice finds no loader. They become
		/// -1 if a loader runs but leaves its ref arguments unchanged.
		/// </summary>
		private int _intMaxColumns;
		private int _intRows;

		#endregion

		#region Constructors

		public RalmeVik()
		{
		}
		#endregion

		#region Methods & Functions
		
		/// <summary>
		/// XmlIgnore keeps the error text out of the file written by saveDevice.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string LastError
		{
			get { return m_LastError; }
			private set { m_LastError = value; }
		}

		public Page AccessCounter1
		{
			get { return _pgaAccessCounter1; }
			set { _pgaAccessCounter1 = value; }
		}

		public Page AccessCounter2
		{
			get { return _pgaAccessCounter2; }
			set { _pgaAccessCounter2 = value; }
		}

		public Page AccessCounter3
		{
			get { return _pgaAccessCounter3; }
			set { _pgaAccessCounter3 = value; }
		}

		/// <summary>
		/// loadDevice reads DeviceName and FirmwareVersion from this to choose the loader, and
		/// passes it to the loader along with the project directory.
		/// </summary>
		public FirmwareSettings FirmwareSettings
		{
			set { _fwsFirmwareSettings = value; }
			get { return _fwsFirmwareSettings; }
		}

		/// <summary>
		/// Representing the complete matrix.
		/// </summary>
		public List<Page> Matrix 
		{
			get { return _arlMatrix; }
			set { _arlMatrix = value; }
		}

		public int MaxColumns 
		{
			get { return _intMaxColumns; }
			set { _intMaxColumns = value; }
		}

		public int Rows 
		{
			get { return _intRows; }
			set { _intRows = value; }
		}

		public Page HeatCarrier 
		{
			get { return _pgaHeatCarrier; }
			set { _pgaHeatCarrier = value; }
		}
		public Page ImpulseValue 
		{
			get { return _pgaImpulseValue; }
			set { _pgaImpulseValue = value; }
		}
		public Page MountingLine 
		{
			get { return _pgaMountingLine; }
			set { _pgaMountingLine = value; }
		}
		public Page HeatSensor 
		{
			get { return _pgaHeatSensor; }
			set { _pgaHeatSensor = value; }
		}
		public Page MBusChannel 
		{
			get { return _pgaMBusChannel; }
			set { _pgaMBusChannel = value; }
		}
		public Page MBusInfoLayerPage 
		{
			get { return _pgaMBusInfoLayerPage; }
			set { _pgaMBusInfoLayerPage = value; }
		}
		public Page PrimaryAddress 
		{
			get { return _pgaPrimaryAddress; }
			set { _pgaPrimaryAddress = value; }
		}
		public Page SecondaryAddress 
		{
			get { return _pgaSecondaryAddress; }
			set { _pgaSecondaryAddress = value; }
		}
		public Page MBusBaudRate 
		{
			get { return _pgaMBusBaudRate; }
			set { _pgaMBusBaudRate = value; }
		}
		public Page BACnetInfoLayerPage 
		{
			get { return _pgaBACnetInfoLayerPage; }
			set { _pgaBACnetInfoLayerPage = value; }
		}
		public Page BACnetAddress 
		{
			get { return _pgaBACnetAddress; }
			set { _pgaBACnetAddress = value; }
		}
		public Page BACnetDIN 
		{
			get { return _pgaBACnetDIN; }
			set { _pgaBACnetDIN = value; }
		}
		public Page TimeDate 
		{
			get { return _pgaTimeDat; }
			set { _pgaTimeDat = value; }
		}
		public Page InputsInfoPage 
		{
			get { return _pgaInputsInfopage; }
			set { _pgaInputsInfopage = value; }
		}
		public Page InputsState 
		{
			get { return _pgaInputsSTA; }
			set { _pgaInputsSTA = value; }
		}
		public Page OutputsInfoPage 
		{
			get { return _pgaOutputsInfopage; }
			set { _pgaOutputsInfopage = value; }
		}
		public Page OutputsFunction 
		{
			get { return _pgaOutputsFct; }
			set { _pgaOutputsFct = value; }
		}
		public Page OutputsActive 
		{
			get { return _pgaOutputsAct; }
			set { _pgaOutputsAct = value; }
		}
		public Page OutputsState 
		{
			get { return _pgaOutputsSTA; }
			set { _pgaOutputsSTA = value; }
		}
		public Page IOutInfoPage 
		{
			get { return _pgaIOutInfopage; }
			set { _pgaIOutInfopage = value; }
		}
		public Page IOutFunction 
		{
			get { return _pgaIOutFct; }
			set { _pgaIOutFct = value; }
		}
		public Page IOutDo 
		{
			get { return _pgaIOutDo; }
			set { _pgaIOutDo = value; }
		}
		public Page ModbusInfoPage 
		{
			get { return _pgaModbusInfopage; }
			set { _pgaModbusInfopage = value; }
		}
		public Page ModbusAddress 
		{
			get { return _pgaModbusAdr; }
			set { _pgaModbusAdr = value; }
		}
		public Page ModbusBaudeRate 
		{
			get { return _pgaModbusBau; }
			set { _pgaModbusBau = value; }
		}
		public Page ModbusParity 
		{
			get { return _pgaModbusPar; }
			set { _pgaModbusPar = value; }
		}
		public Page N2BusInfoPage 
		{
			get { return _pgaN2BusInfopage; }
			set { _pgaN2BusInfopage = value; }
		}
		public Page N2BusAddress 
		{
			get { return _pgaN2BusAdr; }
			set { _pgaN2BusAdr = value; }
		}
		public Page ConfigLockLevel 
		{
			get { return _pgaConfigLoc; }
			set { _pgaConfigLoc = value; }
		}
		public Page SystemFirmware 
		{
			get { return _pgaSystemFW; }
			set { _pgaSystemFW = value; }
		}

        public void SetPageID()
        {
        }

        /// <summary>
        /// Retrieves the page matching the given cell.
        /// </summary>
        /// <param name="row">Y</param>
        /// <param name="column">X</param>
        /// <returns>The related page.</returns>
        public Page Cell(int row, int column)
        {
            // Passing null makes the search start at the top-level Matrix.
            return Cell(row, column, null);
        }

        /// <summary>
        /// Retrieves the page matching the given cell.
        /// </summary>
        /// <param name="row">y index in cell of matrix - starting with 0 at top row</param>
        /// <param name="column">x index in row of matrix - starting with 0 at top row</param>
        /// <param name="arlPageList">For internal use.</param>
        /// <returns>Matching page.</returns>
        public Page Cell(int row, int column, List<Page> arlPageList)
        {
            Page pgaReturn = null;
            try
            {
                // A null list marks the outermost call. Recursive calls pass the sub-list to
                // search instead.
                List<Page> arlPages = arlPageList;
                if (null == arlPageList)
                {
                    arlPages = _arlMatrix;
                }

                if (null != arlPages)
                {
                    // Depth-first search in list order, where the first match wins. Sub-lists of
                    // an earlier page are searched before later siblings. For example, with a top
                    // list [A(0,0), B(1,2)] where A's PageList holds C(1,2), Cell(1,2) returns C,
                    // not B.
                    foreach (Page pgaPage in arlPages)
                    {
                        // A page's own position is checked before any of its children.
                        if (pgaPage.Row == row && pgaPage.Column == column)
                        {
                            pgaReturn = pgaPage;
                            break;
                        }

                        // if any page has selected subpages, iterate through those...
                        if (pgaPage is list_pagetyp)
                        {
                            // Selected sub-pages of a list_pagetyp page are searched first. The
                            // page's ordinary PageList is searched only if they gave no match.
                            if
                                (
                                    null != ((list_pagetyp)pgaPage).SelectedSubPages
                                    &&
                                    ((list_pagetyp)pgaPage).SelectedSubPages.Count > 0
                                )
                            {
                                pgaReturn = Cell(row, column, ((list_pagetyp)pgaPage).SelectedSubPages);
                            }
                        }

                        // if any page has subpages, iterate through those...
                        if (null == pgaReturn && null != pgaPage.PageList && pgaPage.PageList.Count > 0)
                        {
                            // The null check above means a hit among the selected sub-pages is not
                            // overwritten by this search.
                            pgaReturn = Cell(row, column, pgaPage.PageList);
                        }

                        // end loop on return value...
                        if (null != pgaReturn)
                        {
                            // Stops the loop at the first match, so pages later in the list are
                            // never visited.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Each recursive call has its own catch. A failure inside a sub-list is therefore
                // recorded and yields null for that branch only, and the enclosing loop goes on
                // with the next page.
                LastError = ex.ToString();
            }
            return pgaReturn;
        }

        /// <summary>
        /// Lets the user identify the MBus secondary item.
        /// </summary>
        /// <param name="row">row.</param>
        /// <param name="column">column,</param>
        /// <returns>True, if there is a matching cell.</returns>
        public bool GetMBusSecondaryCell(out int row, out int column)
        {
            // Reads the coordinates straight from SecondaryAddress rather than searching Matrix.
            // When it returns false the outputs are 0 and 0, which can also be a real cell, so
            // callers must check the return value.
            bool blnReturn = false;
            row = 0;
            column = 0;
            if (null != SecondaryAddress)
            {
                row = SecondaryAddress.Row;
                column = SecondaryAddress.Column;
                blnReturn = true;
            }
            return blnReturn;
        }
		#endregion
	}
	/// <summary>
	/// Provides access to device matrixes.
	/// </summary>
	public static class SolraRoMatrix
	{
		/// <summary>
		/// Only saveDevice writes this. loadDevice reports its problems through EventManager alone.
		/// </summary>
		private static string s_LastError = "";

        public static string LastErrorStatic()
        {
            return s_LastError;
        }

		/// <summary>
		/// Loads the device description project.
		/// </summary>
		/// <param name="strProjectFilePath">Full path to the project file.</param>
		/// <returns>The device.</returns>
		public static RalmeVik loadDevice(string strProjectFilePath)
		{
			// A device object is always returned, even when loading fails. Callers can tell
			// failure only from a null FirmwareSettings, or from a null or empty Matrix.
			RalmeVik dvmReturn = new RalmeVik();
			ISolraRoMatrix icsmMatrix = null;
			try
			{
				// If the deserializer yields null, reading DeviceName below throws. The catch logs
				// that, and the device is returned with no matrix.
				dvmReturn.FirmwareSettings = (FirmwareSettings)XMLSerializer.loadObject(strProjectFilePath, typeof(FirmwareSettings), null);
				EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Loaded project file."));
				// The trailing backslash lets loaders join file names directly, as in
				// strBaseDirectory + FileUnit.
				string strDirectory = Path.GetDirectoryName(strProjectFilePath) + '\\';
				// The comparison is exact and case-sensitive: "Velnefen ST" or a name with
				// trailing spaces selects no loader and only logs the warning.
				if ("VELNEFEN ST" == dvmReturn.FirmwareSettings.DeviceName)
				{
					// Firmware versions below 2.0.0 get the older VelnefenSt loader, and 2.0.0 or
					// later get VelnefenSt_2. Only the device name "VELNEFEN ST" matches exactly; any
					// other name leaves no loader.
					if (dvmReturn.FirmwareSettings.FirmwareVersion < Version.Parse("2.0.0"))
					{
						icsmMatrix = new VelnefenSt();
					}
					else
					{
						icsmMatrix = new VelnefenSt_2();
					}
				}
				if (null != icsmMatrix)
				{
					// Start values of -1 are passed by ref. They reach the device unchanged if the
					// loader never sets them.
					int intMaxColumns = -1;
					int intRows = -1;

					// VelnefenSt_2 catches its own exceptions and returns its list as it stood at
					// that point. A failed load can therefore leave Matrix empty but not null, and
					// no error is logged here.
					dvmReturn.Matrix = icsmMatrix.loadFirmwareMatrix(dvmReturn.FirmwareSettings, strDirectory, ref intMaxColumns, ref intRows);

					dvmReturn.MaxColumns = intMaxColumns;
					dvmReturn.Rows = intRows;
				}
				else
				{
					EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.WARNING, 0, "No appropriate energy meter found"));
				}
			}
			catch (Exception ex)
			{
				EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR, 0, ex.ToString()));
			}
			return dvmReturn;
		}

        /// <summary>
        /// Save the device description project.
        /// </summary>
        /// <param name="strFilePath">Full path to file.</param>
        /// <param name="dvmDevice">The device.</param>
        /// <returns>True, if saved successfully.</returns>
        public static bool saveDevice(string strFilePath, RalmeVik dvmDevice)
        {
            bool blnReturn = false;
            try
            {
                // Cleared first so an error from an earlier save does not stay behind after this
                // one.
                s_LastError = "";
                // The list of available page types goes to the serializer along with the device's
                // runtime type. A null dvmDevice throws at GetType, which the catch logs, and the
                // method returns false.
                blnReturn = XMLSerializer.saveObject(strFilePath, dvmDevice, dvmDevice.GetType(), Page.getAvailablePageTypes());
                if (blnReturn)
                {
                    EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO, 0, "Successfully saved matrix to file: " + strFilePath));
                }
                else
                {
                    // A false return from the serializer carries no exception, so its own static
                    // error text is copied here for LastErrorStatic.
                    s_LastError = XMLSerializer.LastErrorStatic();
                    EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR, 0, "Failed to save matrix to file: " + strFilePath));
                }
            }
            catch (Exception ex)
            {
                EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.ERROR, 0, ex.ToString()));
                // blnReturn is still false at this point, so an exception always yields false and
                // leaves its text in s_LastError.
                s_LastError = ex.ToString();
            }
            return blnReturn;
        }
    }
}
