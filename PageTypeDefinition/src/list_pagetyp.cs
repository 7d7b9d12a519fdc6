/*
 * Models a page whose value is an index selecting one of several named entries, each entry
 * carrying its own sub-pages and free text. The constructor splits a semicolon-separated data
 * buffer, takes the entry names from field 7 and the starting index from field 8, and clamps that
 * index into range. The current index decides what the selection properties return. The overrides
 * copy, compare or report only that index, while the info page and the layer are pushed down
 * through the sub-pages of every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PageTypeDefinition
{
	[Serializable()]
	public class list_pagetyp : Page
	{
		#region class SubListEntry

		/// <summary>
		/// One selectable entry: the name shown for it, an extra text, and the pages that belong to
		/// it when it is selected.
		/// </summary>
		public class SubListEntry
		{
			private info_pagetyp m_InfoPage = null;
			private string m_Identifier = "Sub-Page Identifier";
			private string m_AdditionalInfo = "";
			private List<Page> m_SubPages = new List<Page>();

			public SubListEntry()
			{
			}

			public SubListEntry(string name)
			{
				m_Identifier = name;
			}

			public string Identifier
			{
				get
				{
					return m_Identifier;
				}
				set
				{
					m_Identifier = value;
				}
			}

			public List<Page> SubPages
			{
				get
				{
					return m_SubPages;
				}
				set
				{
					m_SubPages = value;
				}
			}

			public string AdditionalInfo
			{
				get
				{
					return m_AdditionalInfo;
				}
				set
				{
					m_AdditionalInfo = value;
				}
			}

			/// <summary>
			/// Excluded from XML serialization, so it is not restored when the page is read back
			/// from XML.
			/// </summary>
			[XmlIgnore()]
			public info_pagetyp InfoPage { get; set; }
		}
		#endregion

		private int m_Index;
		private bool m_HasSubLists = false;

		private List<SubListEntry> m_SubPageLists = new List<SubListEntry>();
		public bool HasSubLists { get => m_HasSubLists; set => m_HasSubLists = value; }
		public List<SubListEntry> SubLists { get => m_SubPageLists; set => m_SubPageLists = value; }

		/// <summary>
		/// Returns null when the index is not below the entry count, for example when there are no
		/// entries.
		/// </summary>
		[XmlIgnore]
		public List<Page> SelectedSubPages
		{
			get
			{
				return Value < m_SubPageLists.Count
					? m_SubPageLists[Value].SubPages
					: null ;
			}
		}

		/// <summary>
		/// Excluded from XML; entries are serialized through SubLists instead.
		/// </summary>
		[XmlIgnore]
		public string[] IdentifierList
		{
			// Builds a new array on every call, so changing one of its elements does not rename an
			// entry; returns null when there are no entries.
			get
			{
				String[] arrIDs = null ;
				if ((m_SubPageLists != null) && (0 < m_SubPageLists.Count))
				{
					int ndx = 0;
					arrIDs = new String[m_SubPageLists.Count];
					for (ndx = 0; ndx < m_SubPageLists.Count; ndx++)
					{
						arrIDs[ndx] = m_SubPageLists[ndx].Identifier;
					}
				}
				return arrIDs;
			}
			// Replaces every entry with a new one that has only a name, so existing sub-pages and
			// extra texts are discarded; the index is left unchanged.
			set
			{
				int ndx = 0;
				m_SubPageLists.Clear();
				for (ndx = 0; ndx < value.Length; ndx++)
				{
					m_SubPageLists.Add( new SubListEntry(value[ndx]) );
				}
			}
		}

		/// <summary>
		/// Read-only copy of Value, kept out of XML so the index is written once.
		/// </summary>
		[XmlIgnore]
		public int Index
		{
			get { return m_Index; }
		}

		/// <summary>
		/// Accepts only values below the entry count; with 3 entries, setting 3 throws.
		/// </summary>
		public int Value
		{
			get { return m_Index; }
			set
			{
				if ( value < m_SubPageLists.Count )
				{
					m_Index = value;
				}
				else
				{
					throw new Exception(String.Format("Index ({0}) out of range, list length is {1}.", value, m_SubPageLists.Count) );
				}
			}
		}

		[XmlIgnore]
		public string ValueText
		{
			// Reads from a freshly built name array, so it throws when there are no entries
			// because that array is null.
			get
			{
				return IdentifierList[Value];
			}
			private set
			{
				IdentifierList[Value] = value;
			}
		}

		/// <summary>
		/// Length of the longest sub-page list among all entries; counts of 2, 5 and 3 give 5, and
		/// no entries give 0.
		/// </summary>
		[XmlIgnore]
		public int SubListLength
		{
			get
			{
				int rv = 0;
				if ((m_SubPageLists != null) && (0 < m_SubPageLists.Count))
				{
					foreach (SubListEntry item in m_SubPageLists)
					{
						if (rv < item.SubPages.Count)
						{
							rv = item.SubPages.Count;
						}
					}
				}
				return rv;
			}
		}

		/// <summary>
		/// Text of the selected entry; reads give "" and writes are ignored when the index is out
		/// of range.
		/// </summary>
		[XmlIgnore]
		public String AdditionalInfo
		{
			get
			{
				return ((m_SubPageLists != null) && (Value < m_SubPageLists.Count))
					? m_SubPageLists[Value].AdditionalInfo
					: "";
			}
			set
			{
				if ((m_SubPageLists != null) && (Value < m_SubPageLists.Count) )
				{
					m_SubPageLists[Value].AdditionalInfo = value;
				}
			}
		}

		#region public override

		/// <summary>
		/// The base page must accept the info page first; then each sub-page of every entry must
		/// accept it. The result is true only if all of them do. Once one fails, the &amp;&amp;
		/// keeps the flag false and skips the remaining calls. Exceptions are stored in
		/// LastErrorMessage and yield false.
		/// </summary>
		public override bool SetInfoPage(info_pagetyp infoPage)
		{
			bool rv = false;
			try
			{
				bool bInfoPageFound = base.SetInfoPage(infoPage);
				if (bInfoPageFound)
				{
					foreach (SubListEntry item in SubLists)
					{
						foreach (Page sub in item.SubPages)
						{
							bInfoPageFound = bInfoPageFound && sub.SetInfoPage(infoPage);
							if (!bInfoPageFound)
							{
								break;
							}
						}
					}
					rv = bInfoPageFound;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.ToString();
			}
			return rv;
		}

		public override string getLinkedMatrixUnit(List<Page> arlSerachList, Int32 intLevel)
		{
			return GetUnit(this, arlSerachList, intLevel, out LastErrorMessage);
		}

		public override string ToString()
		{
			string strValueInfo = base.ToString();
			return strValueInfo + "\nList Index:\t" + this.Value.ToString()
				+ " \nList entry:\t" + ((this.Value < m_SubPageLists.Count) ? m_SubPageLists[this.Value].Identifier : "")
				+ " \nList Length:\t" + m_SubPageLists.Count.ToString();
		}

		public override string getMBusData()
		{
			// Encodes only the index, terminated by the field separator.
			return Value.ToString() + ";";
		}

		public override Type ValueType
		{
			get
			{
				return typeof(int);
			}
		}

		public override object ObjectValue
		{
			get
			{
				return Value;
			}
		}

		/// <summary>
		/// Takes over the other page's entry list object itself, so both pages then share the same
		/// entries and edits through either show in both. A null or differently typed page raises
		/// an exception, which is shown in a message box, and the method returns false.
		/// </summary>
		public override bool takeValueFrom(Page other)
		{
			bool rv = false;
			try
			{
				if ((other != null) && (this.GetType().Equals(other.GetType())))
				{
					list_pagetyp casted = (list_pagetyp)(other);
					this.m_SubPageLists = casted.m_SubPageLists;
					this.m_Index = casted.m_Index;
					this.m_HasSubLists = casted.m_HasSubLists;
					rv = true;
				}
				else
				{
					throw new Exception("list_pagetyp::takeValueFrom(Page other) : other page is not a [list_pagetyp].");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return rv;
		}

		/// <summary>
		/// Copies only the index, and only when both pages have the same entry count and the index
		/// fits; otherwise it writes a debug line and returns false.
		/// </summary>
		public override bool copyValueFrom(Page other)
		{
			bool rv = false;
			try
			{
				if ((other != null) && (this.GetType().Equals(other.GetType())))
				{
					list_pagetyp casted = (list_pagetyp)(other);
					if ((casted.m_SubPageLists.Count == this.m_SubPageLists.Count)
					&& (casted.m_Index < this.m_SubPageLists.Count))
					{
						this.m_Index = casted.m_Index;
						rv = true;
					}
					else
					{
						System.Diagnostics.Debug.WriteLine(string.Format("  failed to copy value: index ({0}) out of list range ({1})!", casted.m_Index, this.m_SubPageLists.Count));
					}
				}
				else
				{
					throw new Exception("list_pagetyp::assignValueFrom(Page other) : other page is not a [list_pagetyp].");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return rv;
		}

		/// <summary>
		/// Compares the indices only, not the entry names or sub-pages.
		/// </summary>
		public override bool hasSameValue(Page other)
		{
			bool bRetVal = false;
			try
			{
				if ((other != null) && (this.GetType().Equals(other.GetType())))
				{
					list_pagetyp casted = (list_pagetyp)(other);
					bRetVal = (this.Value == casted.Value);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return bRetVal;
		}
		#endregion

		public list_pagetyp()
		{
		}

		public list_pagetyp(byte[] dataMBus) : base(dataMBus)
		{
			List<byte[]> arrayList = splitArray(dataMBus, (byte)';');
			// Field 8 is read below, which needs at least nine fields.
			if (9 <= arrayList.Count)
			{
				string strValueText = Encoding.Default.GetString(arrayList[8]);
				// Field 7 holds the entry names, separated by the byte 0xA2; each name is then
				// passed through FixUnit.
				this.IdentifierList = splitStrings(arrayList[7], 0xA2);

				string[] arrChecked = new string[IdentifierList.Length];
				for (int ndx=0; ndx<IdentifierList.Length; ndx++)
				{
					arrChecked[ndx] = FixUnit(IdentifierList[ndx]);
				}
				IdentifierList = arrChecked;
				// int.Parse throws if field 8 is not a whole number. The value is then clamped, so
				// with 3 names 5 becomes 2 and -1 becomes 0.
				int index = int.Parse(strValueText);
				if (index < 0)
				{
					index = 0;
				}
				if (index > (IdentifierList.Length - 1))
				{
					index = (IdentifierList.Length - 1);
				}
				Value = index;
			}
			else
			{
				// Fewer than nine fields cannot supply the names and the index.
				throw new Exception("list_pagetyp: Zu wenige Parameter:" + "\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
			}
		}

		/// <summary>
		/// Copies this page's layer onto every sub-page and recurses into sub-pages that are lists
		/// themselves, so nested lists get it at any depth.
		/// </summary>
		public void AssignLayerToAllSubPages()
		{
			foreach (SubListEntry itemSub in this.SubLists)
			{
				if (null != itemSub.SubPages)
				{
					foreach (Page item in itemSub.SubPages)
					{
						item.Layer = this.Layer;
						if (item is list_pagetyp)
						{
							((list_pagetyp)item).AssignLayerToAllSubPages();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the position of the first entry whose name matches exactly, or -1 if no entry
		/// matches.
		/// </summary>
		public Int32 getListIndex(String strListEntry)
		{
			Int32 rv = -1;
			for (int ndx=0; ndx<m_SubPageLists.Count; ndx++)
			{
				if (m_SubPageLists[ndx].Identifier == strListEntry)
				{
					rv = ndx;
					break;
				}
			}
			return rv;
		}
	}
}
