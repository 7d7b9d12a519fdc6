#define DEBUG

using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using PriroRio;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Threading;

namespace PageTypeDefinition
{
	#region doxygen grouping
	/// \defgroup page Page
	/// \ingroup PageTypeDefinition
	#endregion

	/// <summary>
	/// Summary description for Page.
	/// </summary>
	[Serializable]
	public abstract class Page
	{
		/// <summary>
		/// possible levels for Page.balLockLevel
		/// labels may have different meaning while using locklevel as a index in an object.
		/// some object like the counter_pagetyp may have the counter information one time and the tariff information at a knother.
		/// </summary>
		public enum EnumLockLevel
		{
			ReadOnly,
			Production,
			Program,
			Service,
			User
		}

		/// <summary>
		/// These enums are simply used to create a rule, that same pages can't be within the Columns :
		///	-1000 - 0 (Error, Scratchpad), 1000 - 1999 (Customer), 2000 - 2999 (Test), 3000 - 3999 (Live Data), 4000 - 4999 (Date and Time),
		/// 5000 - 5999 (Stich - or Seal-Value (Versiegelungsstand)), 6000 - 6999 (Load profile analysis), 7000 - 7999 (Inputs-Switches),
		/// and so on. The logger is on R 139 to 148 and the outputs are at C 8004 and at C 8007
		/// </summary>
		public enum EnumPages
		{
			Scratchpad = -1000,
			Counter = 0,
			Info = 1000,
			Test = 2000,
			Instant = 3000,
			Time = 4000,
			Stich = 5000,
			Logger = 6000,
			Inputs = 7000,
			Outputs = 8000,
			I_Out = 9000,
			Units = 10000,
			MBus = 11000,
			Modbus = 12000,
			N2Open = 13000,
			BacNet = 14000,
			Config = 15000,
			System = 16000
		}

		#region controELF

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void initConnection(ref int intErrorCode, int intConnectionCategory, int intConnectionType, [MarshalAs(UnmanagedType.LPStr)]String chrDeviceName, int intBaudRate, int intPrimaryAddress, int intSecondaryAddress);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void closeConnection(ref int intErrorCode);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void LLFunction(ref int intErrorCode, [MarshalAs(UnmanagedType.LPArray)]byte[] chrReturnValue, byte chrCommand, [MarshalAs(UnmanagedType.LPArray)]byte[] chrData, int intDataLength);


		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void HLFunction(ref int intErrorCode, ref int intReturnValueLength, [MarshalAs(UnmanagedType.LPArray)]byte[] chrReturnValue, [MarshalAs(UnmanagedType.LPArray)]byte[] chrCommand, int intCommandLength, bool bolDoREQ_UD2 = true, bool bolGetDataOnly = true);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void getLastErrorMessage([MarshalAs(UnmanagedType.LPArray)]byte[] lpcErrorMessage);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void enableLogger(int intEnable);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void LLRead(ref int intErrorCode, [MarshalAs(UnmanagedType.LPArray)]byte[] lpcAnswer, int intMatrix, int intChannel, int intColumn, int intRow);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void LLWrite(ref int intErrorCode, int intChannel, int intColumn, int intRow, [MarshalAs(UnmanagedType.LPArray)]byte[] chrData, int intDataLength);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void LL_Read(ref int intErrorCode, [MarshalAs(UnmanagedType.LPArray)]byte[] lpcAnswer, int intColumn, int intRow);

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void LL_Write(ref int intErrorCode, int intColumn, int intRow, [MarshalAs(UnmanagedType.LPArray)]byte[] chrData, int intDataLength);

		public static void DLL_InitConnection(ref int intErrorCode, int intConnectionCategory, int intConnectionType, string chrDeviceName, int intBaudRate, int intPrimaryAddress, int intSecondaryAddress)
		{
			initConnection(ref intErrorCode, intConnectionCategory, intConnectionType, chrDeviceName, intBaudRate, intPrimaryAddress, intSecondaryAddress);
		}

		public static void DLL_CloseConnection(ref int intErrorCode)
		{
			closeConnection(ref intErrorCode);
		}

		public static void DLL_LLFunction(ref int intErrorCode, [MarshalAs(UnmanagedType.LPArray)]byte[] lpcAswer, byte bytCommand, [MarshalAs(UnmanagedType.LPArray)]byte[] chrData, int intDataLength)
		{
			LLFunction(ref intErrorCode, lpcAswer, bytCommand, chrData, intDataLength);
		}

		public static void DLL_HLFunction(ref int intErrorCode, ref int intReturnValueLength, [MarshalAs(UnmanagedType.LPArray)]byte[] chrReturnValue, [MarshalAs(UnmanagedType.LPArray)]byte[] chrCommand, int intCommandLength, bool bolDoREQ_UD2 = true)
		{
			HLFunction(ref intErrorCode, ref intReturnValueLength, chrReturnValue, chrCommand, intCommandLength, bolDoREQ_UD2);
		}

		public static void DLL_getLastErrorMessage([MarshalAs(UnmanagedType.LPArray)]byte[] lpcErrorMessage)
		{
			getLastErrorMessage(lpcErrorMessage);
		}

		public static void DLL_enableLogger(int intEnable)
		{
			enableLogger(intEnable);
		}

		public static void DLL_LLRead(ref int intErrorCode, [MarshalAs(UnmanagedType.LPArray)] byte[] lpcAnswer, int intMatrix, int intChannel, int intColumn, int intRow)
		{
			LLRead(ref intErrorCode, lpcAnswer, intMatrix, intChannel, intColumn, intRow);
		}

		public static void DLL_LLWrite(ref int intErrorCode, int intChannel, int intColumn, int intRow, [MarshalAs(UnmanagedType.LPArray)] byte[] chrData, int intDataLength)
		{
			LLWrite(ref intErrorCode, intChannel, intColumn, intRow, chrData, intDataLength);
		}

		public static void DLL_LL_Read(ref int intErrorCode, [MarshalAs(UnmanagedType.LPArray)]byte[] lpcAnswer, int intColumn, int intRow)
		{
			LL_Read(ref intErrorCode, lpcAnswer, intColumn, intRow);
		}

		public static void DLL_LL_Write(ref int intErrorCode, int intColumn, int intRow, [MarshalAs(UnmanagedType.LPArray)] byte[] chrData, int intDataLength)
		{
			LL_Write(ref intErrorCode, intColumn, intRow, chrData, intDataLength);
		}

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void getDateInMBusTypeG([MarshalAs(UnmanagedType.LPArray)] byte[] lpcMBusDate, int intYear, int intMonth, int intDay);

		public static void DLL_getDateInMBusTypeG([MarshalAs(UnmanagedType.LPArray)] byte[] lpcMBusDate, int intYear, int intMonth, int intDay)
		{
			getDateInMBusTypeG(lpcMBusDate, intYear, intMonth, intDay);
		}

		[DllImport("DeviceConnection.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern void getDateInMBusTypeF([MarshalAs(UnmanagedType.LPArray)] byte[] lpcMBusDate, int intYear, int intMonth, int intDay, int intHour, int intMinute, int intDaylightSaving = 0);

		public static void DLL_getDateInMBusTypeF([MarshalAs(UnmanagedType.LPArray)] byte[] lpcMBusDate, int intYear, int intMonth, int intDay, int intHour, int intMinute, int intDaylightSaving = 0)
		{
			getDateInMBusTypeF(lpcMBusDate, intYear, intMonth, intDay, intHour, intMinute, intDaylightSaving);
		}

		#endregion

		/// <summary>
		///		This static method is used to create a page object derived from the MBus data
		/// </summary>
		/// <param name="dataMBus">the MBus data from wich the page object will be created</param>
		/// <returns></returns>
		public static Page createObject(byte[] dataMBus, bool isLayerPage)
		{
			Page p = null;

			try
			{
				// The first byte of the telegram selects the page class; an empty array throws
				// IndexOutOfRangeException here, and the catch block also reads dataMBus[0], so
				// that exception escapes this method.
				switch (dataMBus[0])
				{
					case 0x30:	// WARNING: this represents the digit "0" form the unformattet subpage format
						p = null;
						break;

					case 0x31:	// 'info'
						p = isLayerPage ? null : new info_pagetyp(dataMBus);
						break;

					case 0x33:	// WARNING: working but totaly mixed up use! same identifier for fuardreference within different pages should be possible at list maybe for layered pages (for example modbus-groups or sothing)
						// The same type byte 0x33 builds a layer page when isLayerPage is set and
						// an index page otherwise.
						p = isLayerPage ? new layer_pagetyp(dataMBus) : new index_pagetyp(dataMBus);
						break;

					case 0x34:	// 'counter'
						p = isLayerPage ? null : new counter_pagetyp(dataMBus);
						break;

					case 0x35:	// 'datum'
						p = isLayerPage ? null : new datum_pagetyp(dataMBus);
						break;

					case 0x36:	// float
						p = isLayerPage ? null : new float_pagetyp(dataMBus);
						break;

					case 0x38:	// 'nummer'
						p = isLayerPage ? null : new nummer_pagetyp(dataMBus);
						break;

					case 0x39:	// 'zeit'
						p = isLayerPage ? null : new zeit_pagetyp(dataMBus);
						break;

					case 0x41:	// WARNING: working but has some design mistakes! e.g. text-format should be check by a subpat (not a rule by identifier)
						p = isLayerPage ? null : new text_pagetyp(dataMBus);
						break;

					case 0x32:
					case 0x42:	// 'list'
						// For layer reads, a list page is wrapped in a layer page; every other
						// type except 0x33 yields null when isLayerPage is true.
						p = isLayerPage ? new layer_pagetyp(new list_pagetyp(dataMBus)) : (Page)new list_pagetyp(dataMBus);
						break;

					default:
						p = null;
						LastError = "Page.createObject : unknown page type\n";
						break;
				}

				// This overwrites the "unknown page type" message from the default branch with the
				// layer-specific message when both apply.
				if (null == p && isLayerPage)
				{
					LastError = string.Format("Page.createObject : can not create a layer page instance for page type 0x{0:X2}\n", dataMBus[0]);
				}
			}
			catch (Exception ex)
			{
				LastError = string.Format("Page.createObject : exception caught while creating new instance for page type 0x{0:X2}\n{1}\n", dataMBus[0], ex.ToString());
				Debug.WriteLine(LastError);
			}

			return p;
		}

		public static Page read(int column, int row, bool isLayerPage = false)
		{
			byte[] answer = new byte[256];

			return read(column, row, ref answer, isLayerPage);
		}

		public static Page read(int column, int row, ref byte[] answer)
		{
			return read(column, row, ref answer, false);
		}

		public static Page read(int column, int row, ref byte[] answer, bool isLayerPage)
		{
			Page p = null;
			int intErrorCode = 0;
			// answer is reset before the try so a caller never sees a stale buffer if allocation
			// or the read throws.
			answer = null;

			try
			{
				LastError = "";

				answer = new byte[256];

				DLL_LL_Read(ref intErrorCode, answer, column, row);
				// A fixed pause follows every device read; callers that read many cells accumulate
				// 100 ms per cell.
				Thread.Sleep(100);

				if (0 == intErrorCode)
				{
					p = createObject(answer, isLayerPage);

					if (null != p)
					{
						p.Column = column;
						p.Row = row;
					}
				}
				else
				{
					LastError = string.Format("Page.read (error #{3}) : column {0}, row {1}, {2} page\n{4}\n", column, row, isLayerPage ? "layer " : "regular ", intErrorCode, DllError(intErrorCode));
					Debug.WriteLine(LastError);
				}
			}
			catch (Exception ex)
			{
				LastError += string.Format("Page.read : column {0}, row {1}, {2} page\n{3}\n", column, row, isLayerPage ? "layer " : "regular ", ex.ToString());
				Debug.WriteLine(LastError);
			}

			// A device error code is rethrown after logging, so callers get an exception rather
			// than a null page; a parse failure in createObject instead returns null with
			// LastError set.
			if (0 != intErrorCode)
				throw new InvalidOperationException(DllError(intErrorCode));

			return p;
		}

		public static Page write(int column, int row, byte[] data)
		{
			byte[] answer = null;

			return write(column, row, data, ref answer);
		}

		public static Page write(int column, int row, byte[] data, ref byte[] answer)
		{
			Page p = null;
			int intErrorCode = 0;
			answer = null;

			try
			{
				// Data of length 0 or 240 and above is silently skipped: no write, no exception,
				// and null is returned.
				if (0 < data.Length && data.Length < 240)
				{
					DLL_LL_Write(ref intErrorCode, column, row, data, data.Length);
					Thread.Sleep(200);

					if (0 == intErrorCode)
					{
						answer = new byte[256];
						// After a successful write the cell is read back, so the returned page
						// reflects what the device stored, not the data sent.
						p = read(column, row, ref answer);
					}
					else
					{
						LastError = string.Format("Page.write (error #{2}) : column {0}, row {1}\n", column, row, intErrorCode);
					}

					Thread.Sleep(100);
				}
			}
			catch (Exception ex)
			{
				LastError += string.Format("Page.write : column {0}, row {1}\n{2}\n", column, row, ex.ToString());
			}

			if (0 != intErrorCode)
				throw new InvalidOperationException(DllError(intErrorCode));

			return p;
		}

		internal static string DllError(int error)
		{
			string strMessage = "DeviceConnection.dll : ";
			
			switch (error)
			{
				case 0:
					strMessage += "No Error (0)";
					break;
				case 13000:
					strMessage += "Coudn't close COM-Port. (13000)";
					break;
				case 13001:
					strMessage += "Coudn't open COM-Port. (13001)";
					break;
				case 13002:
					strMessage += "Coudn't send message. (13002)";
					break;
				case 13003:
					strMessage += "Coudn't read M-Bus header. (13003)";
					break;
				case 13004:
					strMessage += "Invalid M-Bus header. (13004)";
					break;
				case 13005:
					strMessage += "Coudn't read M-Bus body. (13005)";
					break;
				case 13006:
					strMessage += "Invalid M-Bus body. (13006)";
					break;
				case 13007:
					strMessage += "No answer received from the device, command wasn't executed. (13007)";
					break;
				case 13008:
					strMessage += "Coudn't send the whole message. (13008)";
					break;

				default:
					strMessage += string.Format("Unknown error. ({0})", error);
					break;
			}

			return strMessage;
		}

		/// <summary>
		///		This static field holds the last error message of all Page classes,
		///		that was reported by a DLL or wihtin the page class by in the error handling of it's methods
		/// </summary>
		public static string LastError = "";

		/// <summary>
		///		A Debug ID
		/// </summary>
		private uint m_DebugID = 0;

		/// <summary>
		///		An index used for the debug id of the instances
		/// </summary>
		private static uint s_DebugID = 1;

		/// <summary>
		///		Gets the Debug ID
		/// </summary>
		/// <returns>The Debug ID</returns>
		[XmlIgnore]
		public uint DebugID
		{
			get { return m_DebugID; }
			set { m_DebugID = value; }
		}

		/// <summary>
		///		Gets the Debug information
		/// </summary>
		/// <returns>A debug description</returns>
		[XmlIgnore]
		public string Name
		{
			get { return string.Format("({0,5}) {1} [{2}]", DebugID, Identifier, this.GetType().ToString().Replace("PageTypeDefinition.", "")); }
		}

		/// <summary>
		/// This member holds the virtual id of the cell as defined in the excel tool.
		/// </summary>
		private int m_VirtualCell_ID = 0;

		public int VirtualCell_ID
		{
			set { m_VirtualCell_ID = value; }
			get { return m_VirtualCell_ID; }
		}

		/// <summary>
		/// This member is true if settings this cell should have no effekt on the device.
		/// </summary>
		private bool m_DoNotWriteValueToDevice = false;

		public bool DoNotWriteValueToDevice
		{
			get { return m_DoNotWriteValueToDevice; }
			set { m_DoNotWriteValueToDevice = value; }
		}

		#region public bool HasBeenChanged

		/// <summary>
		///		A flag used by value pages to mark a page as changed
		///		until the next sumission of it's value to a device
		/// </summary>
		private bool m_HasBeenChanged = false;

		/// <summary>
		///		Gets or sets a value indicating that a page had been modified
		/// </summary>
		public bool HasBeenChanged
		{
			get { return m_HasBeenChanged; }
			set { m_HasBeenChanged = value; }
		}

		#endregion

		#region public bool ReadOnly

		/// <summary>
		///		A field holding a read-only-state 
		///		This property flag is needed for pages, that are in error
		///		eg. because they can not be read from the device.
		/// </summary>
		private bool m_ReadOnly = false;

		/// <summary>
		///		Gets or sets a read only state
		/// </summary>
		public bool ReadOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		#endregion

		#region public pagetyp_control Control

		/// <summary>
		///		A field holding the control instance for this page
		/// </summary>
		private PageControl.pagetyp_control _Control = null;

		/// <summary>
		///		Gets or sets the control instance for this page
		/// </summary>
		[XmlIgnore]
		public PageControl.pagetyp_control Control
		{
			get { return _Control; }
			set { _Control = value; }
		}

		#endregion

		/// <summary>
		///		Info page field, not read; InfoPage keeps its value in _infoPage
		/// </summary>
		private info_pagetyp m_InfoPage = null;

		/// <summary>
		///		Field for the InfoPage property
		/// </summary>
		private info_pagetyp _infoPage;

		/// <summary>
		///		Gets or sets the info page
		/// </summary>
		[XmlIgnore]
		public info_pagetyp InfoPage { get => _infoPage; set => _infoPage = value; }

		/// <summary>
		/// This field holds the visibility of the cell on PLM/ACQ screen.
		/// </summary>
		private bool _bolVisible = true;

		#region public string PageType

		/// <summary>
		///		Field used for the page type property
		/// 
		///		This field should exist within every page object anyways.
		///		Obsolete!!! This field might be removed!
		/// </summary>
		private string _strPageType;

		/// <summary>
		///		Gets or sets the page type</summary>
		public string PageType
		{
			get { return _strPageType; }
			set { _strPageType = value; }
		}

		#endregion

		#region LockLevel

		/// <summary>
		/// Variable for level property implementation
		/// </summary>
		private EnumLockLevel m_LockLevel;

		/// <summary>
		/// Set Locklevel from an allowed int value(0, 1, 2, 4)
		/// </summary>
		/// <param name="value">An allowed int value fro en EnumLockLevel</param>
		public void Locklevel(int value)
		{
			switch (value)
			{
				case 0:
					m_LockLevel = EnumLockLevel.ReadOnly;
					break;

				case 1:
					m_LockLevel = EnumLockLevel.Production;
					break;

				case 2:
					m_LockLevel = EnumLockLevel.Program;
					break;

				case 4:
					m_LockLevel = EnumLockLevel.User;
					break;

				case 3:
					m_LockLevel = EnumLockLevel.Service;
					break;

				// Values outside 0 to 4 fall back to ReadOnly. The enum values match these
				// numbers, so Locklevel() returns the same integer that was set.
				default:
					m_LockLevel = EnumLockLevel.ReadOnly;
					break;
			}
		}

		/// <summary>
		/// Get Locklevel as an allowed int value(0, 1, 2, 4)
		/// </summary>
		/// <returns>An allowed int value for an EnumLockLevel</returns>
		public int Locklevel()
		{
			return (Int32)m_LockLevel;
		}

		/// <summary>
		/// Gets or sets the level property
		/// </summary>
		public EnumLockLevel LockLevel
		{
			get { return m_LockLevel; }
			set { m_LockLevel = value; }
		}

		/// <summary>
		/// Variable for CurrentLocklevel property implementation
		/// </summary>
		private int m_CurrentLocklevel;

		/// <summary>
		/// Gets or sets the CurrentLocklevel property
		/// </summary>
		public int CurrentLocklevel
		{
			get { return m_CurrentLocklevel; }
			set { m_CurrentLocklevel = value; }
		}

		#endregion

		#region Identifier

		/// <summary>
		///		A field used for the <seealso cref="Identifier"/> property
		/// </summary>
		private string _strIdentifier;

		/// <summary>
		///		Gets or sets the identifier of a page.
		/// 
		///		This property also cares about a linked control to get/show the new identifier
		/// </summary>
		public string Identifier
		{
			get { return _strIdentifier; }
			set
			{
				_strIdentifier = value;

				if(null != _Control)
				{
					_Control.setIdentifier(value);
				}
			}
		}

		#endregion

		/// <summary>
		/// Sets the Visibility of the cell on PLM/ACQ screen.
		/// </summary>
		public bool Visible
		{
			set
			{
				_bolVisible = value;
			}
			get
			{
				return (_bolVisible);
			}
		}

		/// <summary>
		/// This field holds the row-information of the cell.
		/// </summary>
		private int _intRow = -1;

		#region position

		#region public int Row

		/// <summary>
		///		Gets or sets the row-information of the page cell
		/// </summary>
		/// <seealso cref="Y"/>
		/// <seealso cref="Column"/>
		/// <seealso cref="X"/>
		public int Row
		{
			set { _intRow = value; }
			get { return _intRow; }
		}

		/// <summary>
		///		Gets or sets the Y-coordinate of the page cell
		/// </summary>
		/// <seealso cref="Row"/>
		/// <seealso cref="Column"/>
		/// <seealso cref="X"/>
		[XmlIgnore]
		public int Y
		{
			set { _intRow = value; }
			get { return _intRow; }
		}

		#endregion
		#region public int Column

		/// <summary>
		///		Field used for the column property
		/// </summary>
		/// <seealso cref="Row"/>
		/// <seealso cref="Column"/>
		/// <seealso cref="X"/>
		private int _intColumn = -1;

		/// <summary>
		///		Gets or sets the column-information of a page cell.
		/// </summary>
		/// <seealso cref="Row"/>
		/// <seealso cref="X"/>
		/// <seealso cref="Y"/>
		public int Column
		{
			set { _intColumn = value; }
			get { return _intColumn; }
		}

		/// <summary>
		///		Gets or sets the X-coordinate-information of a page cell
		/// </summary>
		/// <seealso cref="Row"/>
		/// <seealso cref="Column"/>
		/// <seealso cref="Y"/>
		[XmlIgnore]
		public int X
		{
			set { _intColumn = value; }
			get { return _intColumn; }
		}

		#endregion

		#endregion

		#region Layer

		/// <summary>
		///		Member for the layer property
		/// </summary>
		/// <seealso cref="Layer"/>
		private int _intLayer = -1;

		/// <summary>
		///		Gets or sets the layer information of the page
		/// </summary>
		public int Layer
		{
			get { return _intLayer; }
			set { _intLayer = value; }
		}

		#endregion

		/// <summary>
		/// This field holds the reference of the layer management page.
		/// </summary>
		private layer_pagetyp _LayerPage = null;

		public layer_pagetyp LayerPage
		{
			set { _LayerPage = value; }
			get { return _LayerPage; }
		}

		/// <summary>
		///		Verbindlicher Codeabschnitt:
		///		jede Seite kann auch ein list_pagetyps sein
		///		list_pagetyps haben immer eine PageList
		/// </summary>
		private List<Page> _arlPageList = null;

		public List<Page> PageList
		{
			set { _arlPageList = value; }
			get { return _arlPageList; }
		}

		/// <summary>
		///		This property gets a value indicating if 
		///		the object is a multi layer page object
		/// </summary>
		[XmlIgnore]
		public bool IsMultiLayerPage
		{
			get { return (null != LayerPage); }
		}

		/// <summary>
		///		A public variable to store a last error message in
		/// </summary>
		/// <seealso cref="LastError"/>
		[XmlIgnore]
		public string LastErrorMessage = "";

		#region public delegate void WritePageHandler( Page cell, bool success )

		/// <summary>
		///		A handler that gets invoked after a page has been written
		/// </summary>
		public delegate void WritePageHandler( Page cell, bool success );

		private WritePageHandler m_PageWrittenHandler = null;

		[XmlIgnore]
		public WritePageHandler PageWrittenHandler
		{
			set { m_PageWrittenHandler = value; }
			get { return m_PageWrittenHandler; }
		}

		#endregion

		#region public GetPageHandler GetPageFunction

		/// <summary>
		///		A handler that gets the page that may hold a unit
		/// </summary>
		public delegate Page GetPageHandler( int intRow, int intColumn, List<Page> arlSerachList );

		/// <summary>
		/// GetPageFunction
		/// </summary>
		[XmlIgnore]
		public static GetPageHandler GetPageFunction = null;

		#endregion

		#region public Point MatrixUnitCoordinates

		/// <summary>
		///		A field holding the unit coordinates as a matrix-point if active
		/// </summary>
		private Point _pntMatrixUnitCoordinates = Point.Empty;

		/// <summary>
		///		Gets or sets the active unit-coordinates of a matiy
		/// </summary>
		public Point MatrixUnitCoordinates
		{
			set { _pntMatrixUnitCoordinates = value; }
			get { return _pntMatrixUnitCoordinates; }
		}

		#endregion

		#region public Page()

		/// <summary>
		///		The default constructor for the derived pages
		/// </summary>
		public Page()
		{
			// The static counter is not thread-safe; pages created on several threads can share a
			// DebugID. The copy constructor does not assign one, so copies keep 0.
			DebugID = s_DebugID++;
		}

		#endregion

		#region public Page( Page other )

		/// <summary>
		///		The copy constructor for the derived pages
		/// </summary>
		/// <param name="other">the other page instance</param>
		public Page( Page other )
		{
			this.m_DoNotWriteValueToDevice = other.m_DoNotWriteValueToDevice;
			this.m_HasBeenChanged = other.m_HasBeenChanged;
			this._infoPage = other._infoPage;
			this.m_LockLevel = other.m_LockLevel;
			this.m_PageWrittenHandler = other.m_PageWrittenHandler;
			this.m_ReadOnly = other.m_ReadOnly;
			this.m_Unit = other.m_Unit;
			this.m_VirtualCell_ID = other.m_VirtualCell_ID;
			// The copy shares the page list, control, layer page and handler with the original, so
			// changes through either are seen by both.
			this._arlPageList = other._arlPageList;
			this._bolVisible = other._bolVisible;
			this._Control = other._Control;
			this._intColumn = other._intColumn;
			this._intLayer = other._intLayer;
			this._intRow = other._intRow;
			this._LayerPage = other._LayerPage;
			this._pntMatrixUnitCoordinates = other._pntMatrixUnitCoordinates;
			this._strIdentifier = other._strIdentifier;
			this._strPageType = other._strPageType;
		}

		#endregion

		#region public Page(byte[] dataMBus) : ...

		public Page(byte[] dataMBus)
		{
			// The telegram is split on ';'; fields 1 to 5 are lock level, current lock
			// level, column, row and identifier, and field 0 is the type byte that createObject
			// switches on. Fewer than six fields throws, so createObject returns null and records
			// the exception in LastError.
			List<byte[]> arlbtyTemp = splitArray(dataMBus, (byte)';');	// new page class can be created with input of one of TelegramFactory::ReadYX, TelegramFactory::ReadYL

			if (6 <= arlbtyTemp.Count)
			{
				this.Locklevel(HexString2Int(Encoding.Default.GetString(arlbtyTemp[1])));
				this.CurrentLocklevel = HexString2Int(Encoding.Default.GetString(arlbtyTemp[2]));
				this.Column = HexString2Int(Encoding.Default.GetString(arlbtyTemp[3]));
				this.Row = HexString2Int(Encoding.Default.GetString(arlbtyTemp[4]));
				this.Identifier = Encoding.Default.GetString(arlbtyTemp[5]);
			}
			else
			{
				throw new Exception("Page: Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
			}
		}

		#endregion

		/// <summary>
		/// Reads data from the device to the cell with the speciefied coordinates.
		/// </summary>
		/// <param name="answer"></param>
		public Page read(ref byte[] answer)
		{
			return read(Column, Row, ref answer);
		}

		/// <summary>
		/// Writes a page to the device, and returns a new page object with the data of the device
		/// </summary>
		public Page write()
		{
			byte[] answer = null;

			return this.write(ref answer);
		}

		/// <summary>
		/// Writes a page to the device, and returns a new page object with the data of the device
		/// and returns whats written to the device in answer
		/// </summary>
		public Page write(ref byte[] answer)
		{
			Page p = null;
			int intErrorCode = 0;
			answer = null;

			try
			{
				string strMBus = getMBusData();

				// The 240-character limit matches the static write; outside it nothing is sent and
				// the handler, if any, is told the write failed, with this page returned
				// unchanged.
				if (0 < strMBus.Length && strMBus.Length < 240)
				{
					byte[] data = new byte[strMBus.Length];
					// Characters outside ASCII become '?' here, while reads decode with
					// Encoding.Default, so non-ASCII text does not round-trip.
					Encoding.ASCII.GetBytes(strMBus, 0, strMBus.Length, data, 0);

					// The native function is called directly, bypassing DLL_LL_Write; behavior is
					// the same.
					LL_Write(ref intErrorCode, Column, Row, data, data.Length);

					// The handler is invoked before the read-back, with success based only on the
					// write error code.
					if (null != PageWrittenHandler)
					{
						Thread.Sleep(50);
						PageWrittenHandler.Invoke(this, 0 == intErrorCode);
					}
					else
					{
						Thread.Sleep(100);
					}

					if (0 == intErrorCode)
					{
						answer = new byte[256];
						// The read-back uses this page's Column and Row and fills answer.
						p = read(ref answer);

						Thread.Sleep(50);
					}
				}
				else
				{
					if (null != PageWrittenHandler)
					{
						PageWrittenHandler.Invoke(this, false);

						p = this;
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are shown in a dialog and not rethrown, so this method must run on a
				// UI-capable thread; a device error code is still thrown afterwards.
				MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

			if (0 != intErrorCode)
			{
				string strDllError = DllError(intErrorCode);
				throw new InvalidOperationException(strDllError);
			}

			return p;
		}

		public static bool Reference( string pageLocation, out int row, out int column )
		{
			bool success = false;
			row = 0;
			column = 0;

			try
			{
				if (pageLocation.Contains("[") && pageLocation.Contains("]"))
				{
					// References are of the form: "[0,299]" or "[0/299]"
					string s = pageLocation.Replace('[', ' ').Replace(']', ' ');
					string[] helper = s.Split(new char[] { ',', '/' });
					// A missing second number throws IndexOutOfRangeException, caught below, so
					// the method returns false with row possibly already set.
					row = Int32.Parse(helper[0]);
					column = Int32.Parse(helper[1]);
					success = true;
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex.ToString());
			}

			return success;
		}

		public static bool SubString(string pageLocation, out int first, out int length)
		{
			bool success = false;
			first = 0;
			length= 0;

			try
			{
				if (pageLocation.Contains("{") && pageLocation.Contains("}"))
				{
					// References are of the form: "{2,299}" or "{2/299}"
					string s = pageLocation.Replace('{', ' ').Replace('}', ' ');
					string[] helper = s.Split(new char[] { ',', '/' });
					// Example: "{2,3}" gives first 2, length 3, used as a Substring range on the
					// list's value text.
					first = Int32.Parse(helper[0]);
					length = Int32.Parse(helper[1]);
					success = true;
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex.ToString());
			}

			return success;
		}

		/// <summary>
		///		Unit links are followed this deep at most, so pages that link to each other end.
		/// </summary>
		private const int MaxUnitLinkLevel = 10;

		/// <summary>
		/// This method tries to return a linked unit .
		/// 
		/// Recourssion is only prevented by intLevel .
		/// 
		/// WARNING: SO FAR, THIS ISN'T ATTRIBUTED ANY FURTHER!!!
		/// </summary>
		/// <param name="arlSerachList"></param>
		/// <param name="intLevel"></param>
		/// <returns></returns>
		public virtual string getLinkedMatrixUnit( List<Page> arlSerachList, int intLevel )
		{
			string strUnit = "";

			if(!string.IsNullOrEmpty( Unit ))
			{
				strUnit = Unit;
			}
			else
			{
				if(!MatrixUnitCoordinates.Equals( Point.Empty ) && intLevel < MaxUnitLinkLevel)
				{
					if(null != GetPageFunction)
					{
						// A link to no page gives no unit.
						strUnit = GetPageFunction( MatrixUnitCoordinates.Y, MatrixUnitCoordinates.X, arlSerachList )?.getLinkedMatrixUnit( arlSerachList, ++intLevel ) ?? "";
					}
					else
					{
						string strMessage;
						strUnit = GetCell( MatrixUnitCoordinates, -1, arlSerachList, out strMessage )?.getLinkedMatrixUnit( arlSerachList, ++intLevel ) ?? "";
					}
				}
			}

			return strUnit;
		}

		/// <summary>
		/// This method searches all pages of a list for the cell with the coordinates of intRow and intColumn.
		/// If the current page is a list, the sublist is also searched.
		/// </summary>
		/// <param name="coordinate"></param>
		/// <param name="pageList"></param>
		/// <returns></returns>
		public static Page GetCell( Point coordinate, int layer, List<Page> pageList, out string errorMessage )
		{
			return GetCell( coordinate.Y, coordinate.X, layer, pageList, out errorMessage );
		}

		/// <summary>
		/// This method searches all pages of a list for the cell with the coordinates of intRow and intColumn.
		/// If the current page is a list, the sublist is also searched.
		/// </summary>
		/// <param name="intRow"></param>
		/// <param name="intColumn"></param>
		/// <param name="pageList"></param>
		/// <returns></returns>
		public static Page GetCell( int row, int column, int layer, List<Page> pageList, out string errorMessage )
		{
			Page pageResult = null;
			errorMessage = "";

			try
			{
				foreach (Page p in pageList)
				{
					pageResult = GetCell( p, row, column, layer, out errorMessage );

					if (null != pageResult)
					{
						return pageResult;
					}
				}
			}
			catch (Exception ex)
			{
				errorMessage = string.Format( "Error - bool GetCell({1}, {2})\n{0}\n", ex.ToString(), row, column );
			}

			return pageResult;
		}

		/// <summary>
		/// This method finds a page at a certain table coordinate.
		/// </summary>
		/// <param name="page"></param>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public static Page GetCell( Page page, int row, int column, int layer, out string errorMessage )
		{
			Page pageResult = null;
			errorMessage = "";

			try
			{
				if (null != page)
				{
					System.Diagnostics.Debug.WriteLine(string.Format("  [{0}, {1}] {2}", page.Row, page.Column, page.Identifier));

					// A negative layer matches any layer; otherwise the layer must be equal.
					if ((page.Row == row && page.Column == column) && (layer < 0 || layer == page.Layer))
					{
						pageResult = page;
						return pageResult;
					}
	
					if ( page is list_pagetyp )
					{
						list_pagetyp list = (list_pagetyp)page;

						// Only the sub-list selected by the list's current value is searched, so
						// cells in inactive sub-lists are never found.
						if ( null != list.SubLists && list.Value >= 0 && list.Value < list.SubLists.Count )
						{
							list_pagetyp.SubListEntry currentSubListEntry = list.SubLists[list.Value];

							if ( null != currentSubListEntry.SubPages )
							{
								foreach ( Page p in currentSubListEntry.SubPages )
								{
									pageResult = GetCell( p, row, column, layer, out errorMessage );

									if ( null != pageResult )
									{
										return pageResult;
									}
								}
							}
						}
					}

					if ( null != page.PageList )
					{
						foreach ( Page p in page.PageList )
						{
							pageResult = GetCell( p, row, column, layer, out errorMessage );

							if ( null != pageResult )
							{
								return pageResult;
							}
						}
					}

					if ( null != page.LayerPage )
					{
						if ( null != page.LayerPage.PageList )
						{
							foreach ( Page p in page.LayerPage.PageList )
							{
								pageResult = GetCell( p, row, column, layer, out errorMessage );

								if ( null != pageResult )
								{
									return pageResult;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				errorMessage = string.Format( "Error - bool GetCell({1}, {2})\n{0}\n", ex.ToString(), row, column );
			}

			return pageResult;
		}

		public string GetUnit( List<Page> pagesToBeSearched )
		{
			return GetUnit( this, pagesToBeSearched, 0, out LastErrorMessage );
		}

		/// <summary>
		///		Searches a unit string in 
		///		- the "second column" of a page or
		///		- follows a reference link to another page or
		///		- uses the number area of a list
		/// </summary>
		/// <param name="page">The starting page</param>
		/// <param name="pagesToBeSearched">A flat list of all available pages</param>
		/// <param name="errorMessage">An error message</param>
		/// <returns></returns>
		public static string GetUnit(Page page, List<Page> pagesToBeSearched, int level, out string errorMessage )
		{
			// This dereferences page before the try, so a null page (for example from a failed
			// lookup in a recursive call) throws to the caller.
			string strUnit = page.Unit;
			errorMessage = "";

			try
			{
				// Pages that link to each other end here with the unit of this page.
				if ( MaxUnitLinkLevel <= level )
				{
					return strUnit;
				}

				// 1. check an active unit matrix link
				if ( !page.MatrixUnitCoordinates.Equals( Point.Empty ) )
				{
					if ( null != GetPageFunction )
					{
						Page currentValue = GetPageFunction( page.MatrixUnitCoordinates.Y, page.MatrixUnitCoordinates.X, pagesToBeSearched );
						strUnit = GetUnit( currentValue, pagesToBeSearched, ++level, out errorMessage );
					}
					else
					{
						Page currentValue = GetCell( page.MatrixUnitCoordinates.Y, page.MatrixUnitCoordinates.X, page.Layer, pagesToBeSearched, out errorMessage );
						// The layer of the starting page is kept when following the matrix link;
						// the reference path below searches all layers.
						strUnit = GetUnit( currentValue, pagesToBeSearched, ++level, out errorMessage );
					}
				}
				else
				// 2. check active and existing references
				if ( page is list_pagetyp )
				{
					list_pagetyp list = (list_pagetyp)page;

					if ( null != list.AdditionalInfo && 0 < list.AdditionalInfo.Length )
					{
						int row, column;

						// 2.1 ... stating a certain reference
						if ( Reference( list.AdditionalInfo, out row, out column ) )
						{
							if ( null != GetPageFunction )
							{
								Page currentValue = GetPageFunction( row, column, pagesToBeSearched );
								strUnit = GetUnit( currentValue, pagesToBeSearched, ++level, out errorMessage );
							}
							else
							{
								Page currentValue = GetCell( row, column, -1, pagesToBeSearched, out errorMessage );
								strUnit = GetUnit( currentValue, pagesToBeSearched, ++level, out errorMessage );
							}
						}
						else
						// 3. check an active surving unit
						{
							int first, length;

							// 3.1 ... stating a valid sub-string pointing to the unit area
							if ( SubString( list.AdditionalInfo, out first, out length ) )
							{
								// Example: ValueText "12.5 k W" with {5,3} gives "k W", spaces
								// removed to "kW". A range past the end throws and is caught,
								// leaving the unit found so far.
								strUnit = list.ValueText.Substring(first, length).Replace(" ", "");
							}
							else
							// 3.2 ... stating a unit
							{
								strUnit = list.AdditionalInfo;
							}
						}
					}
					else
					if(0 < level)
					{
						strUnit = FixUnit( list.ValueText );
						// Digits, dots and spaces are stripped after FixUnit, so "12.5 K W h"
						// becomes "kWh".
						Regex regex = new Regex("[0-9\\. ]"); // exclude numbers and spaces
						strUnit = regex.Replace(strUnit, "");
					}
				}
			}
			catch ( Exception ex )
			{
				errorMessage = string.Format( "Error - bool GetUnit({1}, errorMessage) Page[{2}, {3}]\n{0}\n", ex.ToString(), page.Identifier, page.Row, page.Column );
			}

			if ( null != strUnit )
			{
				// A '?' before "C" comes from a degree sign lost in encoding; any unit containing
				// it becomes exactly "°C".
				if ( strUnit.Contains( "?C" ) )
				{
					strUnit = "°C";
				}
			}

			return strUnit;
		}

		/// <summary>
		///		This method searches for some replacement of dezimal numbers
		///		and fixes it to a dezimal represantion again
		///		╞	the display font can reflect a decimal point at the correct position (•) if there is a blank before (e.g. M •) 
		///		╞	but a dezimal point like this ( M·m ) will be displayed quite irritating in MarCom/Cassi/...
		///		╞	because it will be replaced by a point in the center (cf. ASCII value 250)
		///		╞	so instead of using a static displayable decimal point, 
		///			╞	a regular expression will seek for this irritating decimal point ("\b.\b")
		///			╞	and replace it with a regularly displayable one ("." without blank in befor following)
		/// </summary>
		/// <param name="text">the text for a decimal point enhancement</param>
		/// <returns>the enhanced text with a regulary displayable decimal point ("." without blank before or following)</returns>
		public static string FixUnit(string text)
		{
			// Order matters: the multi-letter patterns must run before " T" and " L", or for
			// example "K B T" would first lose its " T" and no longer match.
			text = new Regex("m 3").Replace(text, "m³");
			text = new Regex("G A L").Replace(text, "gal");
			text = new Regex("S E K").Replace(text, "s");
			// The '.' in these patterns is a regex wildcard, so any single character (or none)
			// before " C" is replaced along with it.
			text = new Regex(".? C").Replace(text, "°C");
			text = new Regex(".? F").Replace(text, "°F");
			text = new Regex("K G").Replace(text, "kg");
			text = new Regex("H z").Replace(text, "Hz");
			text = new Regex("L/S").Replace(text, "l/s");
			text = new Regex("L/m").Replace(text, "l/min");
			text = new Regex("L/h").Replace(text, "l/h");
			text = new Regex("G A/h").Replace(text, "gal/h");
			text = new Regex("K B T").Replace(text, "kBTU");
			text = new Regex("M B T").Replace(text, "MBTU");
			text = new Regex("K W h").Replace(text, "kWh");
			text = new Regex("M W h").Replace(text, "MWh");
			text = new Regex("M J").Replace(text, "MJ");
			text = new Regex("G J").Replace(text, "GJ");
			text = new Regex("K W").Replace(text, "kW");
			text = new Regex("M W").Replace(text, "MW");
			text = new Regex("M J").Replace(text, "MJ");
			text = new Regex("K B").Replace(text, "kB");
			text = new Regex("M B").Replace(text, "MB");			
			// These two rules lowercase any T or L preceded by a space, anywhere in the text, not
			// only in units.
			text = new Regex(" T").Replace(text, "t");
			text = new Regex(" L").Replace(text, "l");

			return text;	// ╞╞╞ NO MORE COMBINING (text.Replace(" ", "") CAUSE THIS WILL DE LETE MARKER-ENTRIES WHICH CAN BE PART OF THE FINAL LABEL ╞╞╞
		}

		public override string ToString()
		{
			return "\n";
		}

		/// <summary>
		///		This method will return the MBus data for a single page or an extended page format 
		///		like index and list pages.
		///		
		///		WARNING: This implementation of Page will return an empty string, only!
		/// </summary>
		/// <returns>The MBus data only in the common page format</returns>
		public virtual string getMBusData()
		{
			return "";
		}

		public static Type[] getAvailablePageTypes()
		{
			Type[] pageTypes = { typeof(counter_pagetyp), typeof(datum_pagetyp), typeof(float_pagetyp), typeof(index_pagetyp), 
							 typeof(info_pagetyp), typeof(list_pagetyp), typeof(nummer_pagetyp), typeof(text_pagetyp),
							 typeof(zeit_pagetyp) };

			return pageTypes;
		}

		/// <summary>
		///		Copies a page from known derived types
		/// </summary>
		/// <param name="original">
		///		The page to be copied
		/// </param>
		/// <param name="possibleTypes">
		///		The derived types to search for
		/// </param>
		/// <returns>
		///		A copy of a page
		/// </returns>
		public static Page Copy( Page original, Type[] possibleTypes )
		{
			Page other = null;
			// The deep copy does not carry the control, so a new control of the same type is built
			// for the copy; that type needs a constructor taking the page.
			other = PriroRio.Deep.Copy( original, possibleTypes );

			if ( null != other )
			{
				if ( null != original.Control )
				{
					other.Control = ( PageControl.pagetyp_control )Activator.CreateInstance( original.Control.GetType(), new Object[] { other } );
				}
			}

			return other;
		}

		#region public override bool Equals( object obj )

		/// <summary>
		///		object equality to mark that object instances 
		///		with a similar page type, a similar row and a similar column
		///		are them self equal
		/// </summary>
		/// <param name="obj">The object to be tested for object equality</param>
		/// <returns>
		///		Returns <c>true</c> if both instances
		///		are pages of a similar type with the same row and column
		///		else returns <c>false</c>
		/// </returns>
		public override bool Equals( object obj )
		{
			bool success = false;

			if (null != obj)
			{
				if (typeof(Page).IsAssignableFrom(obj.GetType()))
				{
					Page page = (Page)obj;
					// Equality uses only position and layer, not the type, although the
					// documentation says otherwise. GetHashCode is still by reference, so equal
					// pages can hash differently and hash-based collections will not treat them as
					// equal.
					success = (Row == page.Row && Column == page.Column && Layer == page.Layer);
				}
			}

			return success;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion

		#region public virtual bool Equals( Page otherPage )

		/// <summary>
		///		A virtual abstract member to compare another page instance
		///		for the object equality
		/// </summary>
		/// <param name="otherPage">Another page</param>
		/// <returns>
		///		Returns <c>true</c> if another page has the same type, row and column and value
		///		else returns <c>false</c>.
		/// </returns>
		public virtual bool Equals( Page otherPage )
		{
			// Throws NullReferenceException for a null argument, unlike Equals(object).
			return (Row == otherPage.Row && Column == otherPage.Column && Layer == otherPage.Layer && this.hasSameValue( otherPage ));
		}

		#endregion

		#region private int HexString2Int(string strHex)

		private int HexString2Int(string strHex)
		{
			string strTemp = "";
			char cCharacter;

			for (int i = 0; i < strHex.Length; i++)
			{
				cCharacter = strHex[i];

				if (IsHexDigit(cCharacter))
				{
					strTemp += cCharacter;
				}
			}

			// Only the hex digits are parsed. Example: "1F" gives 31.
			return (Int32.Parse(strTemp, NumberStyles.HexNumber));
		}

		#endregion

		/// <summary>
		/// Checks whether a character represents a hex digit.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		#region private bool IsHexDigit(char c)

		private bool IsHexDigit(char c)
		{
			int letterA = Convert.ToInt32('A');
			int digitZero = Convert.ToInt32('0');
			int iC;
			c = Char.ToUpper(c);
			iC = Convert.ToInt32(c);
			// Accepts 0-9 and A-F in either case.
			if (iC >= letterA && iC < (letterA + 6))
				return true;
			if (iC >= digitZero && iC < (digitZero + 10))
				return true;
			return false;
		}

		#endregion

		#region splitStrings(byte[] btyTelegram)

		public string[] splitStrings(byte[] btyTelegram, byte btySplitter)
		{
			int i;
			int intArrays = 0;
			for (i = 0; i < btyTelegram.Length; i++)
			{
				if (btySplitter == btyTelegram[i])
				{
					intArrays++;
				}
			}
			intArrays++;

			string[] arrString = new string[intArrays];

			int intStart = 0;
			int intArray = 0;

			for (i = 0; i < btyTelegram.Length; i++)
			{
				if (btyTelegram[i] == btySplitter)
				{
					// One slot is allocated per separator plus one, but the last slot is filled
					// only if text follows the last separator; with a trailing separator it stays
					// null.
					arrString[intArray++] = Encoding.Default.GetString(getSubArray(btyTelegram, intStart, i));
					intStart = i + 1;
				}
			}
			if (intStart < btyTelegram.Length)
			{
				arrString[intArray] = (Encoding.Default.GetString(getSubArray(btyTelegram, intStart, btyTelegram.Length)));
			}

			return arrString;
		}

		#endregion

		public List<byte[]> splitArray(byte[] btyTelegram, byte btySplitter)
		{
			List<byte[]> arrString = new List<byte[]>(30);

			int intStart = 0;

			for (int i = 0; i < btyTelegram.Length; i++)
			{
				if (btyTelegram[i] == btySplitter)
				{
					// Consecutive separators add an empty array, so field positions stay stable
					// when a field is empty; a trailing separator adds nothing after it.
					arrString.Add(getSubArray(btyTelegram, intStart, i));
					intStart = i + 1;
				}
			}

			// The tail after the last separator is added only when non-empty, so "a;b;" yields two
			// entries, not three.
			if (intStart < btyTelegram.Length)
			{
				arrString.Add(getSubArray(btyTelegram, intStart, btyTelegram.Length));
			}

			return arrString;
		}

		private byte[] getSubArray(byte[] btyTelegram, int intStart, int intEnd)
		{
			List<byte> lstByte = new List<byte>(50);

			for (int i = intStart; i < intEnd; i++)
			{
				lstByte.Add(btyTelegram[i]);
			}

			return lstByte.ToArray();
		}

		/// <summary>
		/// this method incermenets the locklevel(used for access control) to the next higher level.
		/// </summary>
		/// <param name="lclLockLevelToIncerment"></param>
		/// <returns></returns>
		public static EnumLockLevel incermentLockLevel(EnumLockLevel lclLockLevelToIncerment)
		{
			switch (lclLockLevelToIncerment)
			{
				case EnumLockLevel.ReadOnly:
					return EnumLockLevel.Production;

				case EnumLockLevel.Production:
					return EnumLockLevel.Program;

				case EnumLockLevel.Program:
					return EnumLockLevel.Service;

				case EnumLockLevel.Service:
					return EnumLockLevel.User;

				case EnumLockLevel.User:
					// The increment wraps from User back to ReadOnly, so repeated calls cycle
					// through all five levels.
					return EnumLockLevel.ReadOnly;

				default:
					return EnumLockLevel.ReadOnly;
			}
		}

		public virtual bool SetInfoPage()
		{
			return (false);
		}

		public virtual bool SetInfoPage(info_pagetyp infoPage)
		{
			// With no page list, success is true at once; otherwise every child must accept the
			// info page, and the loop stops at the first failure. An exception leaves the result
			// as computed before it.
			bool boolSuccess = (null == _arlPageList);

			try
			{
				InfoPage = infoPage;

				if (!boolSuccess)
				{
					boolSuccess = new Func<bool>(delegate
					{
						bool boolLocalSuccess = true;

						foreach (Page page in _arlPageList)
						{
							if (!(boolLocalSuccess &= page.SetInfoPage(infoPage)))
							{
								break;
							}
						}

						return boolLocalSuccess;
					})();
				}
			}
			catch (Exception)
			{
			}

			return boolSuccess;
		}

		/// <summary>
		///		This method tries to copy the complete value from another page
		///		to be sumitted
		/// </summary>
		/// <param name="other">The other page</param>
		/// <returns><c>true</c> for success or <c>false</c> for error</returns>
		public abstract bool takeValueFrom( Page other );
		
		/// <summary>
		///		This method tries to copy the simple value from another page
		///		to be displayed by the application logic
		/// </summary>
		/// <param name="other">The other page</param>
		/// <returns><c>true</c> for success or <c>false</c> for error</returns>
		public abstract bool copyValueFrom( Page other );

		/// <summary>
		///		This abstract property should hold the type of a page value
		///		This value should exist within every derived page class
		///		Obsolete!!! This property might be removed!
		/// </summary>
		public abstract Type ValueType { get; }

		/// <summary>
		///		This virtual non-abstract property should hold the boxed object of a page value
		///		This value will catch it's value from a derived page class
		/// </summary>
		public abstract object ObjectValue { get; }

		/// <summary>
		///		This abstract virtual member to compare another page instance
		///		for the value equality
		/// </summary>
		/// <param name="other">The other page</param>
		/// <returns>
		///		Returns <c>true</c> if another page has the same type, row and column and value
		///		else returns <c>false</c>.
		/// </returns>
		public abstract bool hasSameValue( Page other );

		#region public string Unit

		private string m_Unit;

		/// <summary>
		/// The Unit property.
		/// </summary>
		public virtual string Unit
		{
			get { return m_Unit; }

			set 
			{
				// The comparison only skips assigning an equal value; there is no other side
				// effect.
				if ( value != m_Unit )
				    m_Unit = value; 
			}
		}

		#endregion

	}
}
