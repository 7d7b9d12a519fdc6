/*
 * Abstract serializable base for articles that holds identity numbers, names, type, versions,
 * per-culture descriptions and a tree of Page objects. Most behaviour works on that page tree.
 * TakeModifiedValuesFrom flattens this article's tree and another article's tree through the
 * recursive BuildDevicePageList, pairs the entries by cell ID, layer and sub-list index, and
 * copies values across. Failures in these operations are caught and recorded in LastErrorMessage
 * and the debug output rather than thrown. Subclasses supply Hints, and GetAvailablePageTypes
 * gathers the page types and article types into one array.
 */
using SolraRo;
using PriroRio;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PageTypeDefinition
{
	[Serializable()]
	public abstract class Article
	{
		#region Nested Types

		/// <summary>
		/// invalid (0) is the default held by m_Type until a subclass constructor sets a concrete
		/// type, as ArticleOption does with Option.
		/// </summary>
		public enum EnumArticleType
		{
			invalid = 0,
			Device = 1,
			Extension = 2,
			FixDevice = 3,
			Option = 4,
			BoxDevice = 5,
			CopyDevice = 6,
			Variant = 7
		}
		public enum EnumVirtualArticles
		{
			Variante_Volumen = 1,
			Extras_1Liter = 2,
			Medium_Wasser = 3,
      Variante_Flow = 4,

			KeineKalibrierung = 5,
			KeineEichung = 6
		}

		public enum EnumHints
		{
			NothingSpecial = 0,
			WritePageAsLast = 1,
			SetSwitch5 = 2,
		}
		#endregion

		private string m_DeviceName;

		#region public class Article.DevicePage 
		/// <summary>
		/// Flattened entry for one page. The cell ID, layer and sub-list index form the key by
		/// which TakeModifiedValuesFrom pairs pages of two articles, and ReferencedPage is the page
		/// whose value is read or written. Layer and Function stay -1 for pages outside any layer
		/// and outside any list sub-list.
		/// </summary>
		public class DevicePage
		{
			public int VirtualCell_ID = 0;
			public int Layer = -1;
			public int Function = -1;
			public Page ReferencedPage = null;

			public DevicePage(int ID, int layer, int function, Page page)
			{
				VirtualCell_ID = ID;
				Layer = layer;
				Function = function;
				ReferencedPage = page;
			}

			/// <summary>
			/// ReferencedPage is ignored, so entries from two different articles are equal when
			/// they share cell, layer and function; any non-DevicePage, including null, gives
			/// false.
			/// </summary>
			public override bool Equals(Object o)
			{
				bool bResult = false;
				if( o is Article.DevicePage )
				{
					Article.DevicePage opponent = (Article.DevicePage)o;
					bResult = (VirtualCell_ID == opponent.VirtualCell_ID)
						 && (Layer == opponent.Layer)
						 && (Function == opponent.Function);
				}
				return bResult;
			}
		}// class DevicePage
		#endregion public class Article.DevicePage 

		/// <summary>
		/// Static, so a single instance is shared by every Article and every subclass.
		/// </summary>
		public static SolraRo.Combination CombinationMatrix = new SolraRo.Combination();
		
		#region public class Article
		/// <summary>
		/// The device name starts as the localized text for txt_UninitializedDevice until a name is
		/// assigned.
		/// </summary>
		public Article() { m_DeviceName = Resources.Text("txt_UninitializedDevice"); }

		[XmlIgnore]
		[System.ComponentModel.Browsable(false)]
		public string LastErrorMessage
		{
			get { return m_LastErrorMessage; }
			set { m_LastErrorMessage = value; }
		}

		[System.ComponentModel.Browsable(false)]
		[XmlAttribute]
		public string AssemblyQualifiedName { get { return GetType().AssemblyQualifiedName; } set { } }
		#endregion public class Article

		#region Members
		private uint m_ArticleNumber = 0;
		private uint m_BoxedNumber = 0;
		private uint m_RepairNumber = 0;
		private string m_ShortName = "";
		private EnumArticleType m_Type = EnumArticleType.invalid;
		private string m_LastErrorMessage = null;
		#endregion

		/// <summary>
		/// Device's number.
		/// </summary>
		public uint Number
		{
			get { return m_ArticleNumber; }
			set { m_ArticleNumber = value; }
		}
		[System.ComponentModel.Browsable(false)]
		public uint BoxedNr { get { return m_BoxedNumber; } set { m_BoxedNumber = value; } }
		[System.ComponentModel.Browsable(false)]
		public uint RepairNr { get { return m_RepairNumber; } set { m_RepairNumber = value; } }
		/// <summary>
		/// Article's short name.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string ShortName
		{
			get { return m_ShortName; }
			set { m_ShortName = value; }
		}
		/// <summary>
		/// Article's type is used for determining whether it is a device or an option.
		/// </summary>
		public EnumArticleType ArticleType
		{
			get { return m_Type; }
			set { m_Type = value; }
		}


		/// <summary>
		/// Article's name
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string DeviceName
		{
			get { return m_DeviceName; }
			set { m_DeviceName = value; }
		}

    Version m_FirmwareVersion = null;
		[XmlIgnore]
    [System.ComponentModel.Browsable(false)]
    public Version FirmwareVersion { get { return this.m_FirmwareVersion; } set { this.m_FirmwareVersion = value; } }
		[System.ComponentModel.Browsable(false)]
		public string FirmwareVersionString
		{
			get
			{
				// Only Major.Minor.Build is reported, so Revision is dropped, and "0.0.0" is
				// returned when no firmware version is set; the setter uses the Version string
				// constructor, which throws on null or malformed text such as "1".
				return
					null != m_FirmwareVersion
					? string.Format("{0}.{1}.{2}", m_FirmwareVersion.Major, m_FirmwareVersion.Minor, m_FirmwareVersion.Build)
					: "0.0.0";
			}
			set { this.m_FirmwareVersion = new Version(value); }
		}

		Version m_ArticleVersion = null;
		[XmlIgnore]
    [System.ComponentModel.Browsable(false)]
    public Version Version
		{
			get
			{
				// A missing version, including one explicitly set to null, becomes 1.0.0 on the
				// next read, so ArticleVersionString never sees null.
				if (null == m_ArticleVersion) m_ArticleVersion = new Version(1, 0, 0);
				return this.m_ArticleVersion;
			}
			set { this.m_ArticleVersion = value; }
		}
		[System.ComponentModel.Browsable(false)]
		public string ArticleVersionString
		{
			get
			{
				return string.Format("{0}.{1}.{2}", Version.Major, Version.Minor, Version.Build);
			}
			set { this.m_ArticleVersion = new Version(value); }
		}

		/// <summary>
		/// Same three-part format as the properties above; v must not be null.
		/// </summary>
		public static string VersionString(Version v) { return string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build); }

		private SerializableDictionary<uint, string> m_Descriptions = new SerializableDictionary<uint, string>();
		[System.ComponentModel.Browsable(false)]
		public SerializableDictionary<uint, string> Descriptions { get { return this.m_Descriptions; } set { this.m_Descriptions = value; } }
		[XmlIgnore]
		public string Description
		{
			get
			{
				// Entries are keyed by culture LCID. A null or empty dictionary gives " - ", a
				// match for the current culture gives its entry, and otherwise the first value in
				// enumeration order is returned; e.g. a single entry under 1031 is returned while
				// the current culture is 1033.
				if (null == m_Descriptions || 0 == m_Descriptions.Count)
				{
					return " - ";
				}

				uint lang = (uint)System.Globalization.CultureInfo.CurrentCulture.LCID;

				if (m_Descriptions.ContainsKey(lang))
				{
					return m_Descriptions[lang];
				}
				else
				{
					return m_Descriptions.Values.First();
				}
			}
			set
			{
				uint lang = (uint)System.Globalization.CultureInfo.CurrentCulture.LCID;

				// Only an existing entry for the current culture is overwritten; when that LCID
				// has no entry, or the dictionary is null or empty, the assigned text is dropped.
				if (null != m_Descriptions && 0 < m_Descriptions.Count && m_Descriptions.ContainsKey(lang))
				{
					m_Descriptions[lang] = value;
				}
			}
		}



		private List<Page> m_PageList = new List<Page>();
		[System.ComponentModel.Browsable(false)]
		public List<Page> PageList { get { return this.m_PageList; } set { this.m_PageList = value; } }

		[XmlIgnore]
		public uint InfoPageDebugID
		{
			get {
				uint debugId = 0;
				// Reads the DebugID of the first top-level page, or 0 when there are no pages.
				if ((null != m_PageList) && (0 < m_PageList.Count))
				{
					debugId = m_PageList[0].DebugID;
				}
				return debugId; 
			}
		}

		private int m_SpecialInfo = 0;
		[System.ComponentModel.Browsable(false)]
		public int SpecialInfo { get { return m_SpecialInfo; } set { m_SpecialInfo = value; } }

		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public string Name
		{
			// The result is empty unless Number is above 0 and ShortName is set; e.g. Number 120
			// with ShortName "XY" gives "120 - XY".
			get { if ((0 < Number) && !string.IsNullOrEmpty(ShortName)) return Number.ToString() + " - " + ShortName; else return ""; }
		}

		public override string ToString()
		{
			return m_ShortName;
		}

		/// <summary>
		/// Virtual so subclasses can report a different base number; here it is simply Number.
		/// </summary>
		public virtual uint getBaseArticleNumber() { return Number; }

		/// <summary>
		/// The names are reversed: sourceList holds this article's pages and receives the values,
		/// while destList holds the other article's pages and provides them. Returns whether both
		/// page lists were built.
		/// </summary>
		public bool TakeModifiedValuesFrom(Article article)
		{
			bool ret = false;

			try
			{
				//create a source list
				bool bResult = true;
				List<DevicePage> sourceList = new List<DevicePage>();
				List<DevicePage> destList = new List<DevicePage>();

				// Once any page fails to flatten, bResult stays false, so the second loop also
				// stops after its first call and the method returns false; values are still copied
				// between the entries already collected.
				foreach (Page root in PageList)
				{
					bResult &= BuildDevicePageList(ref sourceList, root);
					if (!bResult)
					{
						break;
					}
				}
				foreach (Page root in article.PageList)
				{
					bResult &= BuildDevicePageList(ref destList, root);
					if (!bResult)
					{
						break;
					}
				}

				foreach (DevicePage target in destList)
				{
					// Per-page exceptions are swallowed so one bad page does not stop the rest,
					// and they do not affect the return value.
					try
					{
						// Find returns the first equal entry, so when this article holds duplicate
						// keys only the first of them receives the value.
						DevicePage dp = sourceList.Find(delegate (DevicePage item) { return item.Equals(target); });
						if (null != dp)
						{
							System.Diagnostics.Debug.WriteLine("  Copy to page ({0:d2} / {1:d2}), {2:d5}, Function {3}, Layer {4}, '{5}': Value = '{6}'",
								target.ReferencedPage.Row, target.ReferencedPage.Column, target.VirtualCell_ID, target.Layer, target.Function,
								target.ReferencedPage.Identifier, target.ReferencedPage.ObjectValue != null ? target.ReferencedPage.ObjectValue.ToString() : "NULL");

							// The changed flag is carried over only when the copy reports success,
							// so a page that rejected the value keeps its own flag.
							if (dp.ReferencedPage.copyValueFrom(target.ReferencedPage))
							{
								dp.ReferencedPage.HasBeenChanged = target.ReferencedPage.HasBeenChanged;
							}
						}
						else
						{
							System.Diagnostics.Debug.WriteLine("  Not found: page ({0:d2} / {1:d2}), {2:d5}, Function {3}, Layer {4}, '{5}': Value = '{6}'",
								target.ReferencedPage.Row, target.ReferencedPage.Column, target.VirtualCell_ID, target.Layer, target.Function,
								target.ReferencedPage.Identifier, target.ReferencedPage.ObjectValue != null ? target.ReferencedPage.ObjectValue.ToString() : "NULL");
						}
					}
					catch (System.Exception)
					{
					}
				}
				// This reflects only whether both lists were built, not how many pages matched or
				// were copied.
				ret = bResult;
			}
			catch (System.Exception ex)
			{
				// A null article throws on article.PageList and ends up here, with the message
				// naming it "NULL".
				System.Diagnostics.Debug.WriteLine(
					LastErrorMessage = String.Format("Failed to copy values from article '{0}' to '{1}'.\n{2}",
				((null != article) ? article.Number.ToString() : "NULL"), Number, ex.ToString()));
			}
			return ret;
		}



		/// <summary>
		/// Builds a list from the pages of all layers
		/// </summary>
		/// <param name="pageList">Result list</param>
		/// <param name="root"></param>
		/// <returns><see langword="true"/> if building succeeded</returns>
		internal bool BuildDevicePageList(ref List<DevicePage> pageList, Page root)
		{
			// -1 means no inherited layer; the first page with a layer of 0 or more sets the layer
			// for its subtree.
			return BuildDevicePageList(ref pageList, root, -1);
		}
		internal bool BuildDevicePageList(ref List<DevicePage> pageList, Page root, int layer)
		{
			bool ret = false;

			try
			{
				bool bResult = true;
				// A page's own layer wins; otherwise the parent's layer passed in is inherited.
				// For example, a root with Layer -1, a child with Layer 2 and a grandchild with
				// Layer -1 produce entries with layers -1, 2 and 2.
				if (0 <= root.Layer)
				{
					layer = root.Layer;
				}

				// Pre-order: each page is added with Function -1 before its sub-list pages and its
				// children.
				pageList.Add(new DevicePage(root.VirtualCell_ID, layer, -1, root));
				if (0 <= layer)
				{
					System.Diagnostics.Debug.WriteLine("  Added page ({0:d2} / {1:d2}), {2:d5}, Layer {3}, '{4}': Value = '{5}'",
						root.Row, root.Column, root.VirtualCell_ID, layer,
						root.Identifier, root.ObjectValue != null ? root.ObjectValue.ToString() : "NULL");
				}
				else
				{
					System.Diagnostics.Debug.WriteLine("  Added page ({0:d2} / {1:d2}), {2:d5}, '{3}': Value = '{4}'",
						root.Row, root.Column, root.VirtualCell_ID,
						root.Identifier, root.ObjectValue != null ? root.ObjectValue.ToString() : "NULL");
				}

        // Sub-list pages get the sub-list index as Function, so the same cell ID in two sub-lists
        // yields distinct keys; the PageList children of these sub-pages are not descended into
        // here.
        if (root is list_pagetyp && ((list_pagetyp)root).HasSubLists)
        {
          list_pagetyp lp = (list_pagetyp)root;
          for( int i = 0; lp.SubLists.Count > i; i++)
          {
						foreach (Page item in lp.SubLists[i].SubPages)
						{
							pageList.Add(new DevicePage(item.VirtualCell_ID, layer, i, item));
							System.Diagnostics.Debug.WriteLine("  Added page ({0:d2} / {1:d2}), {2:d5}, Layer {3}, Function {4} '{5}', '{6}': Value = '{7}'",
								item.Row, item.Column, item.VirtualCell_ID, layer, i, lp.SubLists[i].Identifier,
								item.Identifier, item.ObjectValue != null ? item.ObjectValue.ToString() : "NULL");
						}
          }
        }

				if (null != root.PageList)
				{
					foreach (Page page in root.PageList)
					{
						// Recursion stops at the first failing child, and the false result
						// propagates up through bResult.
						bResult &= BuildDevicePageList(ref pageList, page, layer);
						if (!bResult)
						{
							break;
						}
					}
				}

				ret = bResult;
			}
			catch (System.Exception ex)
			{
				// Any exception, such as a null root, makes this call return false and records the
				// message.
				System.Diagnostics.Debug.WriteLine(LastErrorMessage = String.Format("Failed to build page list.\n{0}", ex.ToString()));
			}
			return ret;
		}

		public bool SetInfoPage()
		{
			// A null page list counts as success. Otherwise each top-level page's SetInfoPage
			// result is ANDed, the loop stops at the first false and leaves later pages untouched,
			// and an empty list gives true.
			bool ret = (null == PageList);
			if (!ret)
			{
				bool bResult = true;
				foreach (Page page in PageList)
				{
					bResult &= page.SetInfoPage();
					if (!bResult)
					{
						break;
					}
				}
				ret = bResult;
			}
			return ret;
		}

		
		/// <summary>
		/// Implemented by subclasses; ArticleOption returns its description followed by a category
		/// label.
		/// </summary>
		public abstract List<string> Hints();

		public static Type[] GetAvailablePageTypes()
		{
			// Page types from Page.getAvailablePageTypes come first, followed by the article types
			// listed here; a new article subclass appears in the result only once it is added to
			// this list.
			List<Type> types = new List<Type>(Page.getAvailablePageTypes());
		
			types.AddRange(new Type[] { typeof(Article), typeof(ArticleDevice), typeof(ArticleFixDevice),
				typeof(ArticleBoxDevice),	typeof(ArticleCopyDevice), typeof(ArticleCard), typeof(ArticleOption)	});
		
			return types.ToArray();
		}
	}
}
