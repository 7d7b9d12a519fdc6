/*
 * Models a device article that gathers a variant, up to two socket cards and a dictionary of
 * options keyed by article number, and raises EventArticleListChanged when that set changes.
 * Default options are either built on demand or taken from a static cache, depending on firmware
 * version, and AddDefaultArticles asks Article.CombinationMatrix which defaults to add or remove.
 * Assigning a non-null Variant marks it as a variant and strips any option with the same number,
 * so an option that becomes the variant leaves the option list. GetPageList and DumpPageList walk
 * pages in the order device, variant, socket 1, socket 2, options. getSocketSpecificPageList wraps
 * one socket's layer pages in a single info page.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Linq;

using PageControl;

namespace PageTypeDefinition
{
    /// <summary>
    /// The base Article holds the device's own pages, and this class adds the variant, the sockets
    /// and the options; m_OptionList is the single store behind Options, ArticleNumbers,
    /// ArticleBaseNumbers and ArticleList.
    /// </summary>
    [Serializable()]
    public class ArticleDevice :
        Article
        , ISerializable
    {
        #region ArticleList
        public delegate void Event_ArticleListChanged(ArticleDevice device, EventArgs args);
        /// <summary>
        /// Private backing delegate behind EventArticleListChanged; every raise site in this class
        /// passes null as the EventArgs, so handlers must not read the args.
        /// </summary>
        private event Event_ArticleListChanged Event_ListChanged = null;

        public event Event_ArticleListChanged EventArticleListChanged
        {
            add         { Event_ListChanged += value; }
            remove      { Event_ListChanged -= value; }
        }
        #endregion

        /// <summary>
        /// Reading BaseNumber already caches Number into m_BaseNumber when no base number was
        /// restored, so the setter branch is only reached when Number itself is 0.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        internal void AfterDeserializingFinished(StreamingContext context) { if (0 == this.BaseNumber) this.BaseNumber = this.Number; }

        /// <summary>
        /// Callers linking to this method need the SerializationFormatter permission because of the
        /// LinkDemand.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// invalid (0) is the value until a caller sets Measure; Hints prints it as "Invalid".
        /// </summary>
        public enum EnumMeasure { invalid = 0, Heat = 1, Cold = 2, Flow = 3 };
        private EnumMeasure m_Measure = EnumMeasure.invalid;

        public enum EnumSupply { invalid = 0, Fix230V = 1, Multi1W = 2, Multi4W = 3, Battery = 4 };
        private EnumSupply m_Supply = EnumSupply.invalid;

        /// <summary>
        /// SwitchLeft counts Left and Left_Locked as left and Right and Right_Locked as right;
        /// anything else, including invalid, also counts as left.
        /// </summary>
        public enum EnumSwitch { invalid = 0, Left = 1, Right = 2, Left_Locked = 3, Right_Locked = 4 }
        /// <summary>
        /// Five switches, all Right by default; the constructor rebuilds the same array, and the
        /// copy constructor clones it so that two devices do not share switch state.
        /// </summary>
        private EnumSwitch[] m_SwitchList = new EnumSwitch[5] { EnumSwitch.Right, EnumSwitch.Right, EnumSwitch.Right, EnumSwitch.Right, EnumSwitch.Right };

        /// <summary>
        /// A null socket means an empty slot; GetPageList, Hints, ArticleNumbers and
        /// getConnectionDiagramTerminalLegend check for null before reading it.
        /// </summary>
        private ArticleCard m_Socket1 = null;
        private ArticleCard m_Socket2 = null;

        private ArticleVariant m_Variant = null;
        /// <summary>
        /// Keyed by option Number, so it holds one option per number; Dictionary.Add throws on a
        /// duplicate key, which is why AddOption and AddDefaultArticles check first. The Options
        /// setter throws if its input repeats a number.
        /// </summary>
        private Dictionary<uint, ArticleOption> m_OptionList = new Dictionary<uint, ArticleOption>();
        /// <summary>
        /// 0 means not set; the BaseNumber property then reads through to Number.
        /// </summary>
        private uint m_BaseNumber = 0;

        [XmlIgnore]
        public List<Page> m_PageListOld = null;

        [XmlIgnore]
        List<ArticleVariant> AllVariants = null;


        public ArticleDevice()
        {
            ArticleDevice_Constructor();
        }

        /// <summary>
        /// Resets the device-specific fields and marks the article as a device; BaseNumber = 0
        /// makes the setter store whatever Number holds at that point, so a Number of 0 leaves the
        /// base number to be filled on first read.
        /// </summary>
        internal void ArticleDevice_Constructor()
        {
            this.ArticleType = EnumArticleType.Device;
            this.m_Measure = EnumMeasure.invalid;
            this.m_Supply = EnumSupply.invalid;
            this.m_SwitchList = new EnumSwitch[5] { EnumSwitch.Right, EnumSwitch.Right, EnumSwitch.Right, EnumSwitch.Right, EnumSwitch.Right };
            this.m_Socket1 = null;
            this.m_Socket2 = null;
            this.BaseNumber = 0;
        }

        /// <summary>
        /// Sockets and variant are shared references with other. The switch array and the option
        /// dictionary get new containers that hold the same option objects, so adding or removing
        /// options on the copy leaves other's list alone. Only fields declared in this class and
        /// BaseNumber are copied.
        /// </summary>
        public ArticleDevice(ArticleDevice other)
        {
            this.m_Measure = other.m_Measure;
            this.m_Supply = other.m_Supply;
            this.m_SwitchList = (EnumSwitch[])other.m_SwitchList.Clone();
            this.m_Socket1 = other.m_Socket1;
            this.m_Socket2 = other.m_Socket2;
            this.m_Variant = other.m_Variant;
            this.m_OptionList = new Dictionary<uint, ArticleOption>(other.m_OptionList);
            this.BaseNumber = other.BaseNumber;
        }

        /// <summary>
        /// Combination checks use the base number rather than Number, so several devices with one
        /// base number are treated alike.
        /// </summary>
        public override uint getBaseArticleNumber()
        {
            return this.BaseNumber;
        }
        public uint BaseNumber
        {
            // The getter stores Number the first time m_BaseNumber is 0 and keeps it afterwards.
            // Example: with Number 4711 and no base, the first read returns 4711, and later reads
            // still return 4711 even if Number changes. The setter maps 0 to Number.
            get { return (0 == this.m_BaseNumber)? (this.m_BaseNumber = this.Number) : this.m_BaseNumber; }
            set
            {
                this.m_BaseNumber = (0 != value)? value : this.Number;
            }
        }

        /// <summary>
        /// Three fixed defaults are followed by the two default variants, five entries in all;
        /// AddDefaultArticles evaluates them in this order.
        /// </summary>
        public static List<EnumVirtualArticles> GetDefaultArticles()
        {
            List<EnumVirtualArticles> Defaults = new List<EnumVirtualArticles>();
            Defaults.Add(EnumVirtualArticles.Extras_1Liter);
            Defaults.Add(EnumVirtualArticles.Medium_Wasser);
            Defaults.Add(EnumVirtualArticles.KeineKalibrierung);
            foreach (EnumVirtualArticles v in ArticleDevice.GetDefaultVariants()) Defaults.Add(v);
            return Defaults;
        }

        /// <summary>
        /// Turns each default id into an Article through GetDefaultArticle. That call reuses a
        /// cached instance only when the cached FirmwareVersion equals version; otherwise it builds
        /// a new option.
        /// </summary>
        public static List<Article> GetDefaultArticles(System.Version version)
        {
            List<EnumVirtualArticles> temp = ArticleDevice.GetDefaultArticles();
            List<Article> Defaults = new List<Article>();
            foreach (EnumVirtualArticles v in temp) Defaults.Add(ArticleDevice.GetDefaultArticle(v, version));
            return Defaults;
        }

        public static List<EnumVirtualArticles> GetDefaultVariants()
        {
            return new List<EnumVirtualArticles>() { EnumVirtualArticles.Variante_Volumen, EnumVirtualArticles.Variante_Flow };
        }

        /// <summary>
        /// Same resolution as GetDefaultArticles(Version), limited to the two variant ids.
        /// </summary>
        public static List<Article> GetDefaultVariants(System.Version version)
        {
            List<EnumVirtualArticles> temp = ArticleDevice.GetDefaultVariants();
            List<Article> Defaults = new List<Article>();
            foreach (EnumVirtualArticles v in temp) Defaults.Add(ArticleDevice.GetDefaultArticle(v, version));
            return Defaults;
        }

        /// <summary>
        /// Adds each default non-variant option that the combination matrix allows and whose
        /// category is still empty. A default option the matrix no longer allows is removed. The
        /// list-changed event fires once at the end, and only if something changed.
        /// </summary>
        public void AddDefaultArticles()
        {
            bool isChanged = false;
            Device_SAP.Log(String.Format("Add default articles to device: {0} ({1})", this.ShortName, this.Number));
            // Devices without a number and ArticleCopyDevice instances get no defaults; for them
            // only the log line above is written.
            if(0 < this.Number && !(this is ArticleCopyDevice))
            {
                List<Article> Defaults = ArticleDevice.GetDefaultArticles(this.FirmwareVersion);

                // Without a combination matrix nothing is added or removed.
                if (null != Article.CombinationMatrix)
                {
                    foreach (Article option in Defaults)
                    {
                        if (option is ArticleOption && ArticleOption.EnumCategoryOption.Variant != ((ArticleOption)option).Category)
                        {
                            ArticleOption opt = (ArticleOption)option;
                            // ArticleBaseNumbers is rebuilt on every pass, so an option added
                            // earlier in this loop counts against the options checked after it.
                            if (Article.CombinationMatrix.CanAdd(opt.getBaseArticleNumber(), this.ArticleBaseNumbers))
                            {
                                // Checked with option.Number, not the base number, against the
                                // base numbers of what is currently attached.
                                if (Article.CombinationMatrix.NoArticleInThatCategorySelected(option.Number, this.ArticleBaseNumbers))
                                {
                                    // ArticleNumbers also holds the device, variant and socket
                                    // numbers, so this guards the dictionary Add against a
                                    // duplicate key. It also keeps out an option whose number
                                    // matches one of those articles.
                                    if (!this.ArticleNumbers.Contains(opt.Number))
                                    {
                                        this.m_OptionList.Add(opt.Number, opt);
                                        if (opt is ArticleVariant && null == this.Variant) this.Variant = ArticleVariant.DeepCopy(opt, Article.GetAvailablePageTypes());
                                        isChanged = true;
                                        Device_SAP.Log(String.Format(" + default option: {0} ({1})", opt.ShortName, opt.Number));
                                    }
                                }
                            }
                            else
                            {
                                // Only an option that is already attached is removed; for a number
                                // that belongs to the device, variant or socket, Remove finds no
                                // key and the dictionary is unchanged, but isChanged is still set.
                                if (this.ArticleNumbers.Contains(opt.Number))
                                {
                                    this.m_OptionList.Remove(opt.Number);
                                    isChanged = true;
                                    Device_SAP.Log(String.Format(" - default option: {0} ({1})", opt.ShortName, opt.Number));
                                }
                            }
                        }
                    }
                }
            }
            if (isChanged && null != Event_ListChanged) Event_ListChanged(this, null);
        }

        /// <summary>
        /// Get the pagelist assigned the device.
        /// It includes the pages from the device, variant, sockets, options.
        /// </summary>
        /// <param name="allPages">an argument of filled <DevicePage>. If the return value is false, it is not defined. Use Exception.Message then.</param>
        /// <returns>true: success, false failed</returns>
        public bool GetPageList(out List<DevicePage> allPages)
        {
            // Result stays false unless every BuildDevicePageList call succeeds and no exception
            // is raised.
            bool Result = false;
            allPages = new List<DevicePage>();

            try
            {
                bool CollectionSuccessful = true;
                // '&=' keeps CollectionSuccessful false once any call fails, and break ends the
                // current source; each later block is then skipped by its own CollectionSuccessful
                // check.
                foreach(Page p in this.PageList)
                    if (!(CollectionSuccessful &= BuildDevicePageList(ref allPages, p)))
                        break;

                if (CollectionSuccessful && null != this.Variant)
                    foreach (Page p in this.Variant.PageList)
                        if (!(CollectionSuccessful &= BuildDevicePageList(ref allPages, p)))
                            break;

                if (CollectionSuccessful && null != this.m_Socket1 && null != this.m_Socket1.PageList)
                    foreach (Page p in this.m_Socket1.PageList)
                        if (!(CollectionSuccessful &= BuildDevicePageList(ref allPages, p)))
                            break;

                if (CollectionSuccessful && null != this.m_Socket2 && null != this.m_Socket2.PageList)
                    foreach (Page p in this.m_Socket2.PageList)
                        if (!(CollectionSuccessful &= BuildDevicePageList(ref allPages, p)))
                            break;

                // Options builds a new array on every read, so the length check and the loop below
                // each get their own copy.
                if (CollectionSuccessful && null != this.Options && 0 < this.Options.Length)
                {
                    // Here break leaves only the page loop of the current option. Later options
                    // are still walked and their BuildDevicePageList calls still run, because '&='
                    // always evaluates its right side, but the result stays false.
                    foreach (ArticleOption o in this.Options)
                        if (null != o && null != o.PageList)
                            foreach (Page p in o.PageList)
                                if (!(CollectionSuccessful &= BuildDevicePageList(ref allPages, p)))
                                    break;
                }
                    
                Result = CollectionSuccessful;
            }
            catch (Exception xc)
            {
                // On an exception the text goes to LastErrorMessage and Result stays false, while
                // allPages keeps whatever was collected before the throw.
                Debug.WriteLine(LastErrorMessage = String.Format("Failed to get pages for device '{0}'.\n{1}", this.Number.ToString(), xc.ToString()));
            }
            return Result;
        }

        /// <summary>
        /// Dump all pages and values of the device
        /// </summary>
        /// <param name="dump"></param>
        /// <returns></returns>
        public bool DumpPageList(uint SN, out string dump)
        {
            bool Result = false;
            dump = "";

            try
            {
                // collect all pages of device, variant, options, sockets
                List<DevicePage> allPages = new List<DevicePage>();
                // When GetPageList fails, dump stays empty and the method returns false; the
                // failure text is then only in LastErrorMessage, set by GetPageList.
                if (this.GetPageList(out allPages))
                {
                    dump = String.Format("SN : {0}, {1}, {2}\r\n", SN, this.Name, (null != this.Variant) ? this.Variant.Name : "?");
                    foreach (DevicePage p in allPages)
                    {
                        Page ReferencedPage = p.ReferencedPage; // Taken page
                        // Layer < 0 marks a virtual cell and Function < 0 a layer without a
                        // function. Each branch pads row and column to two digits and
                        // VirtualCell_ID to five. Example: row 3, column 7 and id 42 give
                        // "[03/07], (00042)".
                        if (0 > p.Layer)
                        {   // virtual cell
                            dump += String.Format("[{0:d2}/{1:d2}], ({2:d5}), '{3}': Value = '{4}'\r\n", ReferencedPage.Row, ReferencedPage.Column, p.VirtualCell_ID, ReferencedPage.Identifier, (null != ReferencedPage.ObjectValue) ? ReferencedPage.ObjectValue.ToString() : "NULL");
                        }
                        else if (0 > p.Function)
                        {   // only layer, but no function
                            dump += String.Format("[{0:d2}/{1:d2}], ({2:d5}), Layer {3}, '{4}': Value = '{5}'\r\n", ReferencedPage.Row, ReferencedPage.Column, p.VirtualCell_ID, p.Layer, ReferencedPage.Identifier, (null != ReferencedPage.ObjectValue) ? ReferencedPage.ObjectValue.ToString() : "NULL");
                        }
                        else
                        {   // Layer and Function
                            dump += String.Format("[{0:d2}/{1:d2}], ({2:d5}), Layer {3}, Function {4}, '{5}': Value = '{6}'\r\n", ReferencedPage.Row, ReferencedPage.Column, p.VirtualCell_ID, p.Layer, p.Function, ReferencedPage.Identifier, (null != ReferencedPage.ObjectValue) ? ReferencedPage.ObjectValue.ToString() : "NULL");
                        }
                    }
                    Result = true;
                }
            }
            catch (Exception xc)
            {
                // The error text also becomes the dump, so a caller that only shows dump still
                // sees why it failed.
                LastErrorMessage = String.Format("Failed to dump values for device '{0}'.\n{1}", this.Number.ToString(), xc.ToString());
                dump = LastErrorMessage;
                Debug.WriteLine(LastErrorMessage);
            }
            return Result;
        }


        public ArticleVariant SetVariant()
        {
            // Passing null keeps the AllVariants list stored by an earlier call.
            return SetVariant((List<ArticleVariant>)null);
        }

        /// <summary>
        /// If a variant already exists, it is returned unchanged. Otherwise the first option, in
        /// dictionary order, for which SetVariant(ArticleOption) returns a variant becomes the
        /// variant, and the device's own PageList is parked and cleared so the variant's pages take
        /// over.
        /// </summary>
        public ArticleVariant SetVariant(List<ArticleVariant> variants)
        {
            ArticleVariant Variant = this.Variant;
            // A null list keeps the previous AllVariants rather than clearing it.
            if (null != variants) this.AllVariants = variants;

            if (null != this.m_OptionList && null == this.Variant)
            {
                foreach (KeyValuePair<uint, ArticleOption> pair in this.m_OptionList)
                {
                    // Setting the variant removes its entry from m_OptionList while this loop
                    // runs; the break right after keeps the enumerator from moving on after that
                    // change.
                    if (null != (Variant = SetVariant(pair.Value)))
                    {
                        this.Variant.SetInfoPage();
                        if (null != PageList && 0 < PageList.Count && (null == this.m_PageListOld || 0 == this.m_PageListOld.Count)) this.m_PageListOld = PageList;
                        this.PageList = null; // clear, because we need the pages of the variant then.
                        break;
                    }
                }
            }
            return Variant;
        }

        /// <summary>
        /// Returns the deep-copied variant when the copy branch runs, otherwise null; exceptions
        /// are only written to Debug, and the device keeps whatever was set before the throw.
        /// </summary>
        public ArticleVariant SetVariant(ArticleOption option)
        {
            ArticleVariant Variant = null;
            try
            {
                // option is variant
                if (!(null == this.Variant && option is ArticleVariant) && ArticleOption.EnumCategoryOption.Variant == option.Category)
                {
                    ArticleVariant tmpVariant = null;
                    // With no current variant, a matching entry from AllVariants is preferred as
                    // the template. A null AllVariants or a failed copy is swallowed, and the
                    // option itself is copied instead.
                    if (null == this.Variant && null != option)
                    {
                        try { tmpVariant = ArticleVariant.DeepCopy(AllVariants.Find(item => item.Number == option.Number), Article.GetAvailablePageTypes()); }
                        catch (Exception) { }
                    }
                    // option is reassigned to the copy so that the 'is ArticleVariant' check below
                    // installs the copy, not the caller's object.
                    option = Variant = (null != tmpVariant) ? tmpVariant : ArticleVariant.DeepCopy(option, Article.GetAvailablePageTypes());
                    // TakeModifiedValuesFrom(this) runs only when both the new variant and the
                    // device have pages.
                    if (null != Variant.PageList && 0 < Variant.PageList.Count && null != PageList && 0 < PageList.Count)
                        Variant.TakeModifiedValuesFrom(this);
                }
                // Set Variant
                if (option is ArticleVariant) this.Variant = (ArticleVariant)option;
            }
            catch (Exception xc) { Debug.WriteLine(xc.ToString()); }

            return Variant;
        }

        /// <summary>
        /// Bypasses the option dictionary and its log line; the event fires even when SetVariant
        /// changed nothing.
        /// </summary>
        public void AddOption(ArticleVariant variant)
        {
            SetVariant(variant);
            if (null != Event_ListChanged) this.Event_ListChanged(this, null);
        }

        /// <summary>
        /// The option is stored first and the variant handling runs then. If it is the device's
        /// variant, RemoveVariantsFromOptions takes the entry out of the option list again.
        /// </summary>
        public void AddOption(ArticleOption option)
        {
            // A second add of the same number leaves the list and the event alone, but SetVariant
            // still runs for the passed option.
            if (!this.m_OptionList.ContainsKey(option.Number))
            {
                this.m_OptionList.Add(option.Number, option);
                Device_SAP.Log(String.Format(" + option: {0} ({1})", option.ShortName, option.Number));
                if (null != Event_ListChanged) this.Event_ListChanged(this, null);
            }
            SetVariant(option);
        }

        /// <summary>
        /// Matches by Number only, so the stored option with that number is removed even if a
        /// different instance was passed.
        /// </summary>
        public void RemoveOption(ArticleOption option)
        {
            if (this.m_OptionList.ContainsKey(option.Number))
            {
                this.m_OptionList.Remove(option.Number);
                Device_SAP.Log(String.Format(" - option: {0} ({1})", option.ShortName, option.Number));
                if (null != Event_ListChanged) this.Event_ListChanged(this, null);
            }
        }

        public EnumMeasure Measure      { get { return this.m_Measure; } set { this.m_Measure = value; } }
        public EnumSupply Supply        { get { return this.m_Supply; } set { this.m_Supply = value; } }
        /// <summary>
        /// Assigning null clears the variant without touching the options. A non-null value is
        /// retyped as Variant, and then every option with its Number is removed, each removal
        /// raising the list-changed event.
        /// </summary>
        public ArticleVariant Variant   { get { return this.m_Variant; } set { this.m_Variant = value; if (null != this.m_Variant) this.m_Variant.ArticleType = EnumArticleType.Variant; RemoveVariantsFromOptions(); } }

        /// <summary>
        /// Remove variant(s) from the options field.
        /// Actually it should be maximum one, because we always call this method beginning by the addition of the variant that causes removal.
        /// </summary>
        public void RemoveVariantsFromOptions()
        {
            try
            {
                if (null != this.Variant)
                {   // If we have a variant, 
                    ArticleOption option;
                    // Options is re-read on each pass, so the loop ends once no option with the
                    // variant's Number remains. An exception inside the loop is swallowed and
                    // leaves the remaining options in place.
                    while (null != (option = this.Options.FirstOrDefault(item => item.Number == this.Variant.Number)))
                    {   // then remove all other variants which could remain left in the option list.
                        RemoveOption(option);
                    }
                }
            }
            catch (Exception) { }
        }
        public ArticleCard Socket_1     { get { return this.m_Socket1; } set { this.m_Socket1 = value; } }
        public ArticleCard Socket_2     { get { return this.m_Socket2; } set { this.m_Socket2 = value; } }
        /// <summary>
        /// The getter returns a new array on each call, so writing into it does not change the
        /// stored options. Options whose SpecialInfo has bit 0 (EnumHints.WritePageAsLast) clear
        /// come first, in dictionary order, and the options with the bit set follow.
        /// </summary>
        public ArticleOption[] Options
        {
            get
            {
                // The array is sized from the dictionary count, and each entry goes into exactly
                // one of the two passes, so every slot is filled.
                ArticleOption[] Array = new ArticleOption[this.m_OptionList.Count];
                List<ArticleOption> specialInfoSetOptionlist = new List<ArticleOption>();
                int index = 0; bool specialInfo = false;
                foreach (KeyValuePair<uint, ArticleOption> pair in this.m_OptionList)
                {
                    // Example: SpecialInfo 2 has bit 0 clear and goes to the front, SpecialInfo 3
                    // has it set and goes to the back.
                    specialInfo = 0 < (pair.Value.SpecialInfo & 1);

                    if (!specialInfo)
                        Array[index++] = pair.Value;
                    else
                        specialInfoSetOptionlist.Add(pair.Value);
                }

                foreach(ArticleOption option in specialInfoSetOptionlist)
                {
                    Array[index++] = option;
                }
                return Array;
            }
            set
            {
                // value must not be null and must not repeat a Number; otherwise the foreach or
                // Add throws after the old options are already replaced. The event fires once for
                // the whole new set.
                this.m_OptionList = new Dictionary<uint, ArticleOption>();
                Debug.WriteLine("set ArticleDevice.Options");
                Debug.WriteLine(String.Format("Article {0} gets a new option list.", this.Number));
                foreach (ArticleOption option in value)
                {
                    Debug.WriteLine(String.Format("  + {0}, {1}", option.Number, option.Description));
                    this.m_OptionList.Add(option.Number, option);
                }
                if (null != Event_ListChanged) this.Event_ListChanged(this, null);
            }
        }
        /// <summary>
        /// Exposes the array itself, so a caller writing an element changes this device's switches
        /// directly.
        /// </summary>
        public EnumSwitch[] SwitchList  { get { return this.m_SwitchList; } set { this.m_SwitchList = value; } }
        /// <summary>
        /// index must lie within SwitchList, which holds five entries by default, or the array
        /// access throws IndexOutOfRangeException.
        /// </summary>
        public bool SwitchLeft(int index)
        {
            bool bRet = true;
            switch (this.m_SwitchList[index])
            {
                case EnumSwitch.Left: case EnumSwitch.Left_Locked:
                    bRet = true;
                    break;
                case EnumSwitch.Right: case EnumSwitch.Right_Locked:
                    bRet = false;
                    break;
                default:
                    bRet = true;
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Lists the device number first, then the variant and the sockets, then the options. Only
        /// option numbers are checked for duplicates, so a socket that shares the device number
        /// appears twice.
        /// </summary>
        [XmlIgnore] public List<uint> ArticleNumbers
        {
            get
            {
                List<uint> articles = new List<uint>();
                articles.Add(this.Number);
                if (null != this.Variant) articles.Add(this.Variant.Number);
                if (null != this.Socket_1) articles.Add(this.Socket_1.Number);
                if (null != this.Socket_2) articles.Add(this.Socket_2.Number);
                foreach (ArticleOption option in this.Options) if (!articles.Contains(option.Number)) articles.Add(option.Number);
                return articles;
            }
        }
        /// <summary>
        /// Same order as ArticleNumbers but with base numbers and no duplicate check;
        /// AddDefaultArticles passes this list to CombinationMatrix.
        /// </summary>
        [XmlIgnore] public List<uint> ArticleBaseNumbers
        {
            get
            {
                List<uint> articles = new List<uint>();
                articles.Add(getBaseArticleNumber());
                if (null != this.Variant) articles.Add(this.Variant.getBaseArticleNumber());
                if (null != this.Socket_1) articles.Add(this.Socket_1.getBaseArticleNumber());
                if (null != this.Socket_2) articles.Add(this.Socket_2.getBaseArticleNumber());
                foreach (ArticleOption option in this.Options) articles.Add(option.getBaseArticleNumber());
                return articles;
            }
        }

        /// <summary>
        /// A single list reused by ArticleList: each read clears and refills it, so a list obtained
        /// earlier changes under its holder.
        /// </summary>
        [XmlIgnore] List<Article> m_Articles = new List<Article>();
        /// <summary>
        /// Reading this can set Variant. If none is set, the first ArticleVariant among the options
        /// is installed, and through the Variant setter it is removed from the options and the
        /// event is raised.
        /// </summary>
        [XmlIgnore] public List<Article> ArticleList
        {
            get
            {
                this.m_Articles.Clear();
                this.m_Articles.Add(this);
                if (null != Variant) this.m_Articles.Add(Variant);
                else
                {
                    try { this.Variant = (ArticleVariant)this.Options.FirstOrDefault(option => option is ArticleVariant); }
                    catch (Exception) { }
                    if (null != Variant) this.m_Articles.Add(Variant);
                }
                if (null != Socket_1) this.m_Articles.Add(Socket_1);
                if (null != Socket_2) this.m_Articles.Add(Socket_2);
                // Options is read again after the possible variant install above, so the variant's
                // former option entry is normally gone already.
                foreach (ArticleOption o in Options)
                {
                    // Skips any option that carries the variant's number, so the variant is listed
                    // only once.
                    if ((null == Variant || o.Number != Variant.Number))
                    {
                        this.m_Articles.Add(o);
                        if (null == Variant && o is ArticleVariant) Variant = (ArticleVariant)o;
                    }
                }
                return this.m_Articles;
            }
        }

        #region Default Articles
        /// <summary>
        /// Process-wide cache keyed by the numeric value of EnumVirtualArticles. Entries are never
        /// replaced, and GetDefaultArticle uses an entry only when its FirmwareVersion equals the
        /// requested version.
        /// </summary>
        static Dictionary<uint, Article> s_DefaultArticles = new Dictionary<uint, Article>();
        /// <summary>
        /// Same five defaults as GetDefaultArticles, given as their numeric enum values.
        /// </summary>
        public static List<uint> GetDefaultArticleIDs()
        {
            List<uint> Defaults = new List<uint>();
            List<EnumVirtualArticles> v = ArticleDevice.GetDefaultArticles();
            for (int x = 0; x < v.Count; x++) Defaults.Add((uint)v[x]);
            return Defaults;
        }

        /// <summary>
        /// The first registration wins: the method returns false and keeps the old entry when the
        /// number is already present or article is null.
        /// </summary>
        public static bool SetDefaultArticle(uint articleNumber, Article article)
        {
            bool Result = false;
            if(!ArticleDevice.s_DefaultArticles.ContainsKey(articleNumber) && null != article)
            {
                ArticleDevice.s_DefaultArticles.Add(articleNumber, article);
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// On a cache miss or a version mismatch, a new ArticleOption is built on each call and is
        /// not stored. Example: an entry cached for 1.2 and asked for with 1.3 gives a fresh
        /// option. A type outside the six cases yields null.
        /// </summary>
        public static Article GetDefaultArticle(EnumVirtualArticles type, System.Version version)
        {
            Article article = null;
            ArticleOption o = null;
            // System.Version's == compares by value, so two separate Version objects with equal
            // components count as a match.
            if (ArticleDevice.s_DefaultArticles.ContainsKey((uint)type) && ArticleDevice.s_DefaultArticles[(uint)type].FirmwareVersion == version)
            {
                article = ArticleDevice.s_DefaultArticles[(uint)type];
            }
            else
            {
                switch (type)
                {
                    // Each case sets the category, version and Number from the enum value, and
                    // uses one resource text for both ShortName and the single description entry.
                    case EnumVirtualArticles.Medium_Wasser:
                        o = new ArticleOption();
                        o.Category = ArticleOption.EnumCategoryOption.Medium;
                        o.FirmwareVersion = version;
                        o.Number = (uint)type;
                        o.ShortName = Resources.Text("Medium_Water");
                        o.Descriptions.Add(1031, Resources.Text("Medium_Water"));
                        break;
                    case EnumVirtualArticles.Extras_1Liter:
                        o = new ArticleOption();
                        o.Category = ArticleOption.EnumCategoryOption.AddOn1;
                        o.FirmwareVersion = version;
                        o.Number = (uint)type;
                        o.ShortName = Resources.Text("Extra_ImpulseDefault");
                        o.Descriptions.Add(1031, Resources.Text("Extra_ImpulseDefault"));
                        break;
                    case EnumVirtualArticles.Variante_Volumen:
                        o = new ArticleOption();
                        o.Category = ArticleOption.EnumCategoryOption.Variant;
                        o.FirmwareVersion = version;
                        o.Number = (uint)type;
                        o.ShortName = Resources.Text("Variante_Volume");
                        o.Descriptions.Add(1031, Resources.Text("Variante_Volume"));
                        break;
                    case EnumVirtualArticles.Variante_Flow:
                        o = new ArticleOption();
                        o.Category = ArticleOption.EnumCategoryOption.Variant;
                        o.FirmwareVersion = version;
                        o.Number = (uint)type;
                        o.ShortName = Resources.Text("Variante_Flow");
                        o.Descriptions.Add(1031, Resources.Text("Variante_Flow"));
                        break;
                    case EnumVirtualArticles.KeineKalibrierung:
                        o = new ArticleOption();
                        o.Category = ArticleOption.EnumCategoryOption.Verification;
                        o.FirmwareVersion = version;
                        o.Number = (uint)type;
                        o.ShortName = Resources.Text("OptionNoVerification");
                        o.Descriptions.Add(1031, Resources.Text("OptionNoVerification"));
                        break;
                    // KeineEichung can be built here, but it is not part of either default list,
                    // so AddDefaultArticles never adds it.
                    case EnumVirtualArticles.KeineEichung:
                        o = new ArticleOption();
                        o.Category = ArticleOption.EnumCategoryOption.Certification;
                        o.FirmwareVersion = version;
                        o.Number = (uint)type;
                        o.ShortName = Resources.Text("OptionNoCertification");
                        o.Descriptions.Add(1031, Resources.Text("OptionNoCertification"));
                        break;
                }
                article = o;
            }
            return article;
        }
        /// <summary>
        /// Both instance overloads pass this device's FirmwareVersion. The cast throws if the cache
        /// holds a non-option article for that number, since SetDefaultArticle accepts any Article.
        /// </summary>
        public Article GetDefaultArticle(EnumVirtualArticles virtualArticle)
        {
            ArticleOption o = null;
            switch (virtualArticle)
            {
                case EnumVirtualArticles.Extras_1Liter: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Extras_1Liter, this.FirmwareVersion); break;
                case EnumVirtualArticles.Medium_Wasser: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Medium_Wasser, this.FirmwareVersion); break;
                case EnumVirtualArticles.Variante_Volumen: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Variante_Volumen, this.FirmwareVersion); break;
                case EnumVirtualArticles.Variante_Flow: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Variante_Flow, this.FirmwareVersion); break;
                case EnumVirtualArticles.KeineKalibrierung: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.KeineKalibrierung, this.FirmwareVersion); break;
                case EnumVirtualArticles.KeineEichung: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.KeineEichung, this.FirmwareVersion); break;
            }
            return o;
        }
        /// <summary>
        /// Numeric form of the overload above; a number outside the six enum values returns null.
        /// </summary>
        public Article GetDefaultArticle(uint nr)
        {
            ArticleOption o = null;
            switch (nr)
            {
                case (int)EnumVirtualArticles.Extras_1Liter: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Extras_1Liter, this.FirmwareVersion); break;
                case (int)EnumVirtualArticles.Medium_Wasser: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Medium_Wasser, this.FirmwareVersion); break;
                case (int)EnumVirtualArticles.Variante_Volumen: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Variante_Volumen, this.FirmwareVersion); break;
                case (int)EnumVirtualArticles.Variante_Flow: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.Variante_Flow, this.FirmwareVersion); break;
                case (int)EnumVirtualArticles.KeineKalibrierung: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.KeineKalibrierung, this.FirmwareVersion); break;
                case (int)EnumVirtualArticles.KeineEichung: o = (ArticleOption)GetDefaultArticle(EnumVirtualArticles.KeineEichung, this.FirmwareVersion); break;
            }
            return o;
        }
        #endregion

        /// <summary>
        /// Builds one line for measure and supply, one for the switches and one for each socket. An
        /// exception is appended as its text instead of being thrown, after the lines already
        /// added.
        /// </summary>
        public override List<string> Hints()
        {
            List<string> list = new List<string>();
            try
            {
                string temp = "";
                switch (Measure)
                {
                    case EnumMeasure.Heat: temp = "Heat"; break;
                    case EnumMeasure.Flow: temp = "Flow"; break;
                    case EnumMeasure.Cold: temp = "Cold"; break;
                    default: temp = "Invalid"; break;
                }
                switch (Supply)
                {
                    case EnumSupply.Multi4W: temp += ", Multi4W"; break;
                    case EnumSupply.Multi1W: temp += ", Multi1W"; break;
                    case EnumSupply.Fix230V: temp += ", Fix230V"; break;
                    case EnumSupply.Battery: temp += ", Battery"; break;
                    default: temp = "Invalid"; break;
                }
                list.Add(temp);
                // One entry per array element. Example: the default five Right switches give
                // "Switches: Right, Right, Right, Right, Right".
                temp = "Switches: " + (SwitchLeft(0) ? "Left" : "Right");
                for (int i = 1; i < this.m_SwitchList.Length; i++)
                    temp += SwitchLeft(i) ? ", Left" : ", Right";
                list.Add(temp);
                list.Add("Socket 1: " + ((null != this.m_Socket1) ? this.m_Socket1.Number.ToString() + ", " + this.m_Socket1.ShortName : " - "));
                list.Add("Socket 2: " + ((null != this.m_Socket2) ? this.m_Socket2.Number.ToString() + ", " + this.m_Socket2.ShortName : " - "));
            }
            catch (Exception e)
            {
                list.Add(e.ToString());
            }
            return list;
        }

        /// <summary>
        /// Keeps the variant and clears the sockets and options. The event fires twice, once from
        /// ClearOptions and once here.
        /// </summary>
        public void ClearArticleList()
        {
            this.m_Socket1 = null;
            this.m_Socket2 = null;
            ClearOptions();
            if (null != this.Event_ListChanged) this.Event_ListChanged(this, null);
        }

        /// <summary>
        /// Logs each option before clearing. The event fires even when the list was already empty,
        /// as long as the dictionary exists.
        /// </summary>
        public void ClearOptions()
        {
            if (null != this.m_OptionList)
            {
                Device_SAP.Log(String.Format("device: {0} ({1})", this.ShortName, this.Number));
                foreach(KeyValuePair<uint, ArticleOption> kvp in this.m_OptionList) Device_SAP.Log(String.Format(" - option: {0} ({1})", kvp.Value.ShortName, kvp.Value.Number));
                this.m_OptionList.Clear();
                if (null != this.Event_ListChanged) this.Event_ListChanged(this, null);
            }
        }

        /// <summary>
        /// Six slots: 0 to 3 come from socket 1's terminals and 4 to 5 from socket 2's. A missing
        /// socket or an empty terminal text leaves "", so no slot is null.
        /// </summary>
        public string[] getConnectionDiagramTerminalLegend()
        {
            string[] legend = new string[6] { "", "", "", "", "", "" };
            if (null != this.m_Socket1)
            {
                legend[0] = string.IsNullOrEmpty(this.m_Socket1.Terminal_1A_1) ? "" : this.m_Socket1.Terminal_1A_1;
                legend[1] = string.IsNullOrEmpty(this.m_Socket1.Terminal_1A_2) ? "" : this.m_Socket1.Terminal_1A_2;
                legend[2] = string.IsNullOrEmpty(this.m_Socket1.Terminal_1B_1) ? "" : this.m_Socket1.Terminal_1B_1;
                legend[3] = string.IsNullOrEmpty(this.m_Socket1.Terminal_1B_2) ? "" : this.m_Socket1.Terminal_1B_2;
            }
            if (null != this.m_Socket2)
            {
                legend[4] = string.IsNullOrEmpty(this.m_Socket2.Terminal_2A_1) ? "" : this.m_Socket2.Terminal_2A_1;
                legend[5] = string.IsNullOrEmpty(this.m_Socket2.Terminal_2A_2) ? "" : this.m_Socket2.Terminal_2A_2;
            }
            return legend;
        }

        /// <summary>
        /// Builds one info_pagetyp that takes identifier, lock level, row and column from the
        /// socket's first page and holds that socket's pages. Numbers other than 1 and 2 leave
        /// Socket null, and then null is returned.
        /// </summary>
        public List<Page> getSocketSpecificPageList(int intSocketNumber)
        {
            info_pagetyp infopage = new info_pagetyp();
            ArticleCard Socket = null;
            layer_pagetyp.EnumAssociatedSocket enSocket = layer_pagetyp.EnumAssociatedSocket.Socket_NotInitialized;
            switch (intSocketNumber)
            {
                case 1:
                    Socket = this.m_Socket1;
                    enSocket = layer_pagetyp.EnumAssociatedSocket.Socket_1;
                    // A first selection of sub-pages is made per card category; for Output cards
                    // only the two listed card numbers get one, taking two or three sub-pages.
                    switch (this.m_Socket1.Category)
                    {
                        case ArticleCard.EnumCategoryCard.Bus:
                            if (0 < this.m_Socket1.PageList.Count) infopage.PageList = new List<Page>() { this.m_Socket1.PageList[0].PageList[0] };
                            break;
                        case ArticleCard.EnumCategoryCard.Output:
                            if (95228 == this.m_Socket1.Number)
                                infopage.PageList = new List<Page>() { this.m_Socket1.PageList[0].PageList[0], this.m_Socket1.PageList[0].PageList[1] };
                            else if (95229 == this.m_Socket1.Number)
                                infopage.PageList = new List<Page>() { this.m_Socket1.PageList[0].PageList[0], this.m_Socket1.PageList[0].PageList[1], this.m_Socket1.PageList[0].PageList[2] };
                            break;
                    }
                    break;
                case 2:
                    Socket = this.m_Socket2;
                    enSocket = layer_pagetyp.EnumAssociatedSocket.Socket_2;
                    switch (this.m_Socket2.Category)
                    {
                        case ArticleCard.EnumCategoryCard.Bus:
                            // Socket 2 bus cards take the second sub-page, and only when it
                            // exists.
                            if(1 < this.m_Socket2.PageList[0].PageList.Count) infopage.PageList = new List<Page>() { (1 < this.m_Socket2.PageList[0].PageList.Count) ? this.m_Socket2.PageList[0].PageList[1] : null };
                            break;
                        case ArticleCard.EnumCategoryCard.Output:
                            if ((95228 == this.m_Socket2.Number || 95229 == this.m_Socket2.Number) && 2 < this.m_Socket2.PageList[0].PageList.Count)
                                infopage.PageList = new List<Page>() { this.m_Socket2.PageList[0].PageList[2] };
                            break;
                    }
                    break;
            }
            List<Page> pages = new List<Page>();
            if (null != Socket && null != Socket.PageList && 0 < Socket.PageList.Count && null != Socket.PageList[0].PageList)
            {
                for (int idx = 0; idx < Socket.PageList[0].PageList.Count; idx++)
                {
                    if (Socket.PageList[0].PageList[idx] is layer_pagetyp)
                    {
                        layer_pagetyp temp = (layer_pagetyp)Socket.PageList[0].PageList[idx];
                        // Only layer pages tagged with this socket or with Socket_All are kept;
                        // for socket 2, a page tagged Socket_1 is dropped.
                        if (enSocket == temp.SocketRelationship || layer_pagetyp.EnumAssociatedSocket.Socket_All == temp.SocketRelationship) pages.Add(temp);
                    }
                }
            }
            // When any layer page matched, it replaces the category-based selection made in the
            // switch above; otherwise that selection stays.
            if (0 < pages.Count) infopage.PageList = pages;
            if (null != Socket && null != Socket.PageList && 0 < Socket.PageList.Count)
            {
                infopage.Identifier = Socket.PageList[0].Identifier;
                infopage.LockLevel = Socket.PageList[0].LockLevel;
                infopage.Row = Socket.PageList[0].Row;
                infopage.Column = Socket.PageList[0].Column;
                return new List<Page>() { infopage };
            }
            return null;
        }

        /// <summary>
        /// Returns Number, whereas getBaseArticleNumber returns BaseNumber; derived types can
        /// override it to report another number.
        /// </summary>
        public virtual uint getDeviceBaseArticleNumber()
        {
            return this.Number;
        }
    }
}
