/*
 * Models one device as a main device article plus an optional variant, up to two socket cards and
 * a list of options, and keeps a flat BindingList of those articles for display. The AddArticle
 * overloads and RemoveArticle change the articles. Depending on the overload, they check
 * combinations, place cards into sockets and write the serial number into secondary address cells
 * found through the matrix interface. They then rebuild the binding list and raise
 * EventArticleListChanged. Import deserializes a device from XML and resolves its info pages; the
 * longer Import also matches it against catalogue lists, settles its serial number and reads its
 * production state from a database. Four temperature limits are validated together whenever
 * VerifyTemperatures is on, and most failures are caught and reported through the shared
 * LastErrorMessage field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Serialization = PriroRio.XMLSerializer;
using PriroRio;


namespace PageTypeDefinition
{
    /// <summary>
    /// Change notifications go through the base class's OnPropertyChanged, which takes a lambda
    /// naming the property, so a renamed property keeps its notification name in step.
    /// </summary>
    public class Device_SAP : PriroRio.NotifyPropertyChangedBase
    {
        #region Constants

        /// <summary>
        /// These four values are the starting limits and the values AssertTemperatureRange falls
        /// back to. AbsoluteMax is also the ceiling checked by error bit 4, and all four bound the
        /// range allowed when a verification option is present.
        /// </summary>
        private const int TEMPERATURE_AbsoluteMin = 0;
        private const int TEMPERATURE_AbsoluteMax = 200;
        private const int TEMPERATURE_DiffMinimum = 3;
        private const int TEMPERATURE_DiffMaximum = 200;

        #endregion Constants

        #region Log

        public delegate void LogEvent(string s);

        /// <summary>
        /// A field-like event: subscribers on different threads can add and remove handlers at the
        /// same time without losing an update.
        /// </summary>
        public static event LogEvent MyLog;
        /// <summary>
        /// MyLog is read twice, so a handler removed on another thread between the check and the
        /// call could make this throw.
        /// </summary>
        public static void Log(string s)
        {
            if (null != MyLog) MyLog(s);
        }
        #endregion Log

        #region Event ArticleListChanged

        public delegate void Event_ArticleListChanged(Device_SAP device, EventArgs args);
        /// <summary>
        /// Raised by UpdateArticleBindingList after every rebuild, with null event arguments.
        /// </summary>
        public event Event_ArticleListChanged EventArticleListChanged;
        #endregion Event ArticleListChanged

        #region Member Variables

        private static uint INSTANCE_ID = 0;

        private uint m_Order = 0;
        private uint m_SN = 0;
        private int m_LCID = 1031;
        private string m_SN_byCustomer = "";
        private string m_ScratchPad = "SAMPLE COMPANY LTD";

        /// <summary>
        /// The device starts with a fresh ArticleDevice rather than null, so Parameter is non-null
        /// until it is replaced or removed.
        /// </summary>
        private ArticleDevice m_ArticleDevice = new ArticleDevice();

        private bool m_InProduction = false;

        private int m_AbsoluteTempMin = TEMPERATURE_AbsoluteMin;
        private int m_AbsoluteTempMax = TEMPERATURE_AbsoluteMax;
        private int m_TempDiffMin = TEMPERATURE_DiffMinimum;
        private int m_TempDiffMax = TEMPERATURE_DiffMaximum;

        /// <summary>
        /// Shared by most methods. Many only write it on failure, so it can still hold text from an
        /// earlier call. IsArticleCard and AddArticleCard clear it first, and GetCell overwrites it
        /// on every article it searches.
        /// </summary>
        [XmlIgnore]
        public string LastErrorMessage = "";

        /// <summary>
        /// Supplies the row and column of the secondary address cell. It stays null until it is
        /// set, and after that the MatrixInterface property ignores further assignments.
        /// </summary>
        private IMatrix m_MatrixInterface = null;
        /// <summary>
        /// Flat view of the device, its variant, its cards and its options, rebuilt by
        /// UpdateArticleBindingList. RealArticleList and GetArticle read from it, so they see the
        /// state as of the last rebuild.
        /// </summary>
        private BindingList<Article> m_ArticleBindingList = new BindingList<Article>();

        /// <summary>
        /// Builds the device with no matrix and with temperature verification off.
        /// </summary>
        public Device_SAP()
        {
            Device_SAP_Constructor(null, false);
        }
        /// <summary>
        /// Builds the device with the given matrix and turns temperature verification on once the
        /// default limits are in place.
        /// </summary>
        public Device_SAP(IMatrix matrix)
        {
            Device_SAP_Constructor(matrix, true);
        }
        /// <summary>
        /// The four setters run while VerifyTemperatures still holds its initializer value false,
        /// so VerifyTemperatureRange returns 0 and every value is accepted. TempDiffMax starts at
        /// 190, not at the 200 of the constant. Verification is switched on only as the last step.
        /// </summary>
        internal void Device_SAP_Constructor(IMatrix matrix, bool verifyTemperatures)
        {
            AbsoluteTempMin = TEMPERATURE_AbsoluteMin;
            AbsoluteTempMax = TEMPERATURE_AbsoluteMax;
            TempDiffMax = 190;
            TempDiffMin = TEMPERATURE_DiffMinimum;
            m_MatrixInterface = matrix;
            VerifyTemperatures = verifyTemperatures;
        }

        /// <summary>
        /// Not stored in XML. While it is false, VerifyTemperatureRange clears TemperaturErrors and
        /// returns 0, so the temperature setters accept any value.
        /// </summary>
        [XmlIgnore]
        public bool VerifyTemperatures { get; set; }    = false;
        /// <summary>
        /// Each temperature setter checks the whole set, with the new value in its own slot. A
        /// rejected value is dropped silently: no change is raised, and the reason is left in
        /// TemperaturErrors. Example with verification on, min 0, max 200, diffMin 3 and diffMax
        /// 190: setting max to 150 fails because 150 &lt; 0 + 190 sets bit 32, so max stays 200.
        /// </summary>
        public int AbsoluteTempMin
        {
            get { return m_AbsoluteTempMin; }
            set { if (0 == VerifyTemperatureRange(value, AbsoluteTempMax, TempDiffMin, TempDiffMax)) m_AbsoluteTempMin = value; }
        }
        public int AbsoluteTempMax
        {
            get { return m_AbsoluteTempMax; }
            set { if (0 == VerifyTemperatureRange(AbsoluteTempMin, value, TempDiffMin, TempDiffMax)) m_AbsoluteTempMax = value; }
        }
        public int TempDiffMin
        {
            get { return m_TempDiffMin; }
            set { if (0 == VerifyTemperatureRange(AbsoluteTempMin, AbsoluteTempMax, value, TempDiffMax)) m_TempDiffMin = value; }
        }
        public int TempDiffMax
        {
            get { return m_TempDiffMax; }
            set { if (0 == VerifyTemperatureRange(AbsoluteTempMin, AbsoluteTempMax, TempDiffMin, value)) m_TempDiffMax = value; }
        }
        /// <summary>
        /// Holds the semicolon-separated messages from the most recent VerifyTemperatureRange call,
        /// which empties it first.
        /// </summary>
        [XmlIgnore]
        public string TemperaturErrors { get; set; } = "";

        /// <summary>
        /// Rebuilds the binding list from Parameter.ArticleList. With no device the list is left
        /// empty, and the change event is raised in every case.
        /// </summary>
        public void UpdateArticleBindingList()
        {
            m_ArticleBindingList.Clear();

            if (null != Parameter && null != Parameter.ArticleList)
            {
                // The loop runs over a copy, so it does not depend on the source list staying
                // unchanged while BindingList.Add raises its ListChanged events.
                List<Article> temp = new List<Article>(Parameter.ArticleList);
                foreach(Article artikel in temp)
                {
                    m_ArticleBindingList.Add(artikel);
                }
            }

            if (null != EventArticleListChanged) EventArticleListChanged(this, null);
        }
        /// <summary>
        /// Same as RemoveArticle(article, true), so the binding list is rebuilt afterwards.
        /// </summary>
        public bool RemoveArticle(Article article)
        {
            return RemoveArticle(article, true);
        }

        /// <summary>
        /// Matches by article number, checking in this order: the device itself, the variant,
        /// socket 1, socket 2 and then the options. Only the first match is removed. Returns false
        /// when nothing matched, or when the device or the article is null.
        /// </summary>
        public bool RemoveArticle(Article article, bool update)
        {
            bool result = false;

            if (null != Parameter && null != article)
            {
                Log(string.Format("RemoveArticle({0})", article.Name));

                // Removing the device article removes everything: the Parameter setter clears the
                // binding list, and the variant, cards and options go with the device.
                if (article.Number == Parameter.Number)
                {
                    Parameter = null;
                    result = true;
                }

                else if (null != Parameter.Variant && article.Number == Parameter.Variant.Number)
                {
                    m_ArticleBindingList.Remove(Parameter.Variant);
                    Parameter.Variant = null;
                    result = true;
                }

                else if (null != Parameter.Socket_1 && article.Number == Parameter.Socket_1.Number)
                {
                    // Both sockets are emptied and the card left in socket 2 is added again
                    // through AddArticle(ArticleCard), which runs slot placement afresh. Example:
                    // if socket 2 holds a card whose FirstPreferedSlot is 1, that card ends up in
                    // socket 1.
                    ArticleCard card;
                    card = Parameter.Socket_2;
                    m_ArticleBindingList.Remove(Parameter.Socket_1);
                    if (null != Parameter.Socket_2) m_ArticleBindingList.Remove(Parameter.Socket_2);
                    Parameter.Socket_1 = null;
                    Parameter.Socket_2 = null;
                    // When the other socket was empty, card is null and AddArticle does nothing
                    // and returns null.
                    AddArticle(card);
                    result = true;
                }

                else if (null != Parameter.Socket_2 && article.Number == Parameter.Socket_2.Number)
                {
                    // Mirror of the socket 1 case: the card left in socket 1 goes back through
                    // slot placement.
                    ArticleCard card;
                    card = Parameter.Socket_1;
                    if (null != Parameter.Socket_1) m_ArticleBindingList.Remove(Parameter.Socket_1);
                    m_ArticleBindingList.Remove(Parameter.Socket_2);
                    Parameter.Socket_1 = null;
                    Parameter.Socket_2 = null;
                    AddArticle(card);
                    result = true;
                }

                else if (null != Parameter.Options)
                {
                    // The loop ends right after RemoveOption, so enumeration does not continue
                    // over the changed option collection.
                    foreach (ArticleOption option in Parameter.Options)
                    {
                        if (article.Number == option.Number)
                        {
                            Parameter.RemoveOption(option);
                            result = true;
                            break;
                        }
                    }
                }
            }

            // With update false the binding list still holds the removed article until the caller
            // calls UpdateArticleBindingList.
            if (update) UpdateArticleBindingList();

            return result;
        }

        /// <summary>
        /// This setter and the ones that follow raise a change only when the new value differs from
        /// the stored one.
        /// </summary>
        public uint Order
        {
            get { return m_Order; }
            set 
            { 
                if (value != m_Order)
                {
                    m_Order = value;
                    OnPropertyChanged<uint>(() => Order);
                }
            }
        }
        public uint SN
        {
            get { return m_SN; }
            set 
            {
                if (value != m_SN)
                {
                    m_SN = value;
                    OnPropertyChanged<uint>(() => SN);
                }
            }
        }
        public int LCID
        {
            get { return m_LCID; }
            set 
            {
                if (value != m_LCID)
                {
                    m_LCID = value;
                    OnPropertyChanged<int>(() => LCID);
                }
            }
        }
        public string ScratchPad
        {
            get { return m_ScratchPad; }
            set 
            {
                if (value != m_ScratchPad)
                {
                    m_ScratchPad = value;
                    OnPropertyChanged<string>(() => ScratchPad);
                }
            }
        }
        public string CustomerInternalNumber { get; set; } = null;

        public string SN_byCustomer
        {
            get { return m_SN_byCustomer; }
            set 
            {
                if (value != m_SN_byCustomer)
                {
                    m_SN_byCustomer = value;
                    OnPropertyChanged<string>(() => SN_byCustomer);
                }
            }
        }

        /// <summary>
        /// Replacing the device resets the binding list to just the new device. The variant, cards
        /// and options appear only after UpdateArticleBindingList, which callers such as AddArticle
        /// run afterwards. A null value leaves the list empty.
        /// </summary>
        public ArticleDevice Parameter
        {
            get { return m_ArticleDevice; }
            set
            {
                if (value != m_ArticleDevice)
                {
                    m_ArticleDevice = value;
                    m_ArticleBindingList.Clear();
                    if (null != value) m_ArticleBindingList.Add(value);
                    OnPropertyChanged<ArticleDevice>(() => Parameter);
                    // ArticleDeviceSelected is computed from Parameter, so it is notified here as
                    // well.
                    OnPropertyChanged<bool>(() => ArticleDeviceSelected);
                }
            }
        }
        /// <summary>
        /// True only for a non-null device article of type ArticleFixDevice. A null device counts
        /// as not fixed in both this property and IsNotFixDevice.
        /// </summary>
        public bool IsFixDevice
        {
            get { return null != m_ArticleDevice && (m_ArticleDevice is ArticleFixDevice); }
        }
        [XmlIgnore]
        public bool IsNotFixDevice
        {
            get { return null == m_ArticleDevice || !(m_ArticleDevice is ArticleFixDevice); }
        }
        public bool IsInProduction
        {
            get 
            { 
                return m_InProduction; 
            }
            set 
            {
                if (value != m_InProduction)
                {
                    m_InProduction = value;
                    OnPropertyChanged<bool>(() => IsInProduction);
                }
            }
        }
        /// <summary>
        /// Computed from m_InProduction. The IsInProduction setter raises a change only for
        /// IsInProduction itself.
        /// </summary>
        [XmlIgnore]
        public bool IsNotInProduction { get { return !m_InProduction; } }

        [XmlIgnore]
        public bool IsRemovingArticleDevice { get; set; } = false;

        [XmlIgnore]
        public IMatrix MatrixInterface
        {
            get { return m_MatrixInterface; }
            // Later assignments are ignored while a matrix is set, including assignments of null.
            set { if (null == m_MatrixInterface)        // Matrix can only set once
                    m_MatrixInterface = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so bound views see every rebuild.
        /// </summary>
        [XmlIgnore]
        public BindingList<Article> ArticleBindingList
        {
            get { return m_ArticleBindingList; }
        }

        /// <summary>
        /// A new list on each read, holding the binding-list entries whose Number is above 1000, in
        /// binding-list order.
        /// </summary>
        [XmlIgnore]
        public List<Article> RealArticleList
        {
            get 
            {
                List<Article> list = new List<Article>();

                foreach (Article artikel in m_ArticleBindingList)
                {
                    if (1000 < artikel.Number) list.Add(artikel);
                }

                return list;
            }
        }

        #endregion Member Variables

        #region Properties

        /// <summary>
        /// Builds a new list on each read, in the order device, variant, socket 1, socket 2,
        /// options. GetCell relies on this order when it searches.
        /// </summary>
        [XmlIgnore]
        public List<Article> ArticleList
        {
            get 
            {
                List<Article> list = null;
                try
                {
                    list = new List<Article>();

                    if (null != Parameter)
                    {
                        list.Add(Parameter);

                        if (null != Parameter.Variant) list.Add(Parameter.Variant);
                        if (null != Parameter.Socket_1) list.Add(Parameter.Socket_1);
                        if (null != Parameter.Socket_2) list.Add(Parameter.Socket_2);
                        // If Options is null the loop throws. The catch logs the exception and the
                        // entries gathered so far, sets LastErrorMessage and returns that partial
                        // list, so callers still get a non-null list.
                        foreach (ArticleOption option in Parameter.Options) list.Add(option);
                    }
                }
                catch (Exception exc)
                {
                    Log(exc.ToString());
                    if (null != list)
                    {
                        Log(string.Format("Dictionary<uint, Article> contains {0} elements.", list.Count));
                        foreach (Article article in list)
                        {
                            Log(string.Format("articles[{0}] = {1}", article.Number, article.ShortName));
                        }
                    }
                    LastErrorMessage = exc.ToString();
                }

                return list;
            }
        }
        /// <summary>
        /// Three formats. With no device the label is just SN, as "12". For device number 0 it is
        /// "12 - DeviceName". Otherwise it is "345 - 12 - Description", with the article number
        /// first.
        /// </summary>
        [XmlIgnore]
        public string DeviceLabel
        {
            get
            {
                string txt = "";
                if (null == Parameter) txt = string.Format("{0}", SN.ToString());
                else if (0 == Parameter.Number) txt = string.Format("{0} - {1}", SN, Parameter.DeviceName);
                else txt = string.Format("{0} - {1} - {2}", Parameter.Number, SN, Parameter.Description);
                return txt;
            }
            set
            {
                // The assigned value is ignored. Assigning anything only raises a change, so bound
                // views read the computed label again.
                OnPropertyChanged<string>(() => DeviceLabel);
            }
        }

        [XmlIgnore]
        public List<uint> ArticleNumbers
        {
            get
            {
                // Returns an empty list when there is no device, so callers can iterate without a
                // null check.
                return null != Parameter ? Parameter.ArticleNumbers : new List<uint>();
            }
        }

        [XmlIgnore]
        public bool ArticleDeviceSelected
        {
            get
            {
                // A device whose article number is 0 counts as not selected.
                return null != Parameter && 0 < Parameter.Number;
            }
        }

        #endregion Properties

        #region Methods and Functions

        /// <summary>
        /// Returns true only if the XML deserializes and SetInfoPage succeeds on the device and on
        /// each of its sub-articles. device is still handed out when a later step fails, and
        /// exceptions end up in errorMessage.
        /// </summary>
        public static bool Import(string xml, out Device_SAP device, out string errorMessage)
        {
            bool success = false;
            errorMessage = "";
            device = null;

            try
            {
                // The page types known to Article are passed to the deserializer, so pages of
                // those derived types can be read back.
                device = Serialization.DeSerializeFromXml<Device_SAP>(xml, Article.GetAvailablePageTypes());
                bool ready = (null != device);

                if (ready)
                {
                    // A deserialized device with no Parameter throws here, and the catch turns
                    // that into errorMessage.
                    ready &= device.Parameter.SetInfoPage();
                    if (ready) if (null != device.Parameter.Variant) ready &= device.Parameter.Variant.SetInfoPage();
                    if (ready) if (null != device.Parameter.Socket_1) ready &= device.Parameter.Socket_1.SetInfoPage();
                    if (ready) if (null != device.Parameter.Socket_2) ready &= device.Parameter.Socket_2.SetInfoPage();
                    // Stops at the first option whose SetInfoPage fails, because the assignment
                    // inside the condition makes ready false.
                    if (ready) if (null != device.Parameter.Options) foreach (ArticleOption option in device.Parameter.Options) if (!(ready &= option.SetInfoPage())) break;

                    // Runs whenever deserialization produced a device, even after a SetInfoPage
                    // failure, so the binding list matches what was read.
                    device.UpdateArticleBindingList();
                }
                else errorMessage = string.Format(Resources.Text("txt_ImportError"));

                success = ready;
            }
            catch (Exception exc)
            {
                errorMessage = exc.ToString();
            }

            return success;
        }
        /// <summary>
        /// Wraps the plain Import, then configures the device against the catalogue. It returns
        /// true only when the import worked and the device is a clone, or matches the given order,
        /// or matches the given SN. Otherwise it returns false, possibly with the device set and
        /// errorMessage empty.
        /// </summary>
        public static bool Import(
            string xml, uint order, uint SN, uint newSN, bool clone, 
            IMatrix RalmeVik, 
            Dictionary<uint, Device_SAP> OrderedDevices, 
            List<KeyValuePair<string, object>> AllVariants, 
            List<KeyValuePair<string, object>> AllDevices, 
            List<KeyValuePair<string, object>> AllFixDevices, 
            List<KeyValuePair<string, object>> AllBoxDevices, 
            bool Standalone,
            PriroRio.DB Database, 
            string DatabaseName,
            string DatabaseServer,
            out Device_SAP device, 
            out string errorMessage, 
            out string StatusMessage
        )
        {
            bool success = false;
            errorMessage = "";
            StatusMessage = null;
            device = null;

            try
            {
                if (Import(xml, out device, out errorMessage))
                {
                    // When neither SN nor newSN is given, the imported device's own SN becomes
                    // newSN.
                    if (0 == SN && SN == newSN) newSN = device.SN;

                    bool is_new_device = false;
                    // MatrixInterface is not stored in XML, so the freshly deserialized device has
                    // none and this assignment takes effect.
                    device.MatrixInterface = RalmeVik;
                    // Verification is turned on only after deserialization, so the values read
                    // from XML were applied unchecked; the clamp that follows is checked. Example:
                    // an imported diffMax of 200 with min 0 and max 200 becomes 190, which passes
                    // because 200 < 0 + 190 is false. If the check failed, the imported value
                    // would stay.
                    device.VerifyTemperatures = true;
                    device.TempDiffMax = Math.Min(190, device.TempDiffMax);
                    device.Parameter.RemoveVariantsFromOptions();
                    // Only a device without a variant gets a default variant and has its pages
                    // replaced by those of the matching catalogue device.
                    if (null == device.Parameter.Variant)                   // Select one of the SAP Variants
                    {
                        uint articleNr;

                        #region Local Functions At Device Import

                        // The three predicates match the article number where it stands in the
                        // key as a number of its own, so 123 does not match "51234". The lists
                        // are searched in order: devices, then fix devices, then box devices.
                        bool articlePredicateDevice(KeyValuePair<string, object> item)
                        {
                            return Regex.IsMatch(item.Key, @"(?<!\d)" + articleNr.ToString() + @"(?!\d)");
                        }
                        bool articlePredicateDeviceFix(KeyValuePair<string, object> item)
                        {
                            return Regex.IsMatch(item.Key, @"(?<!\d)" + articleNr.ToString() + @"(?!\d)");
                        }
                        bool articlePredicateDeviceBox(KeyValuePair<string, object> item)
                        {
                            return Regex.IsMatch(item.Key, @"(?<!\d)" + articleNr.ToString() + @"(?!\d)");
                        }

                        #endregion Local Functions At Device Import

                        List<ArticleVariant> variants = new List<ArticleVariant>();
                        // Only entries whose value is an ArticleVariant are passed on. The other
                        // entries are skipped.
                        foreach (KeyValuePair<string, object> item in AllVariants) if (item.Value is ArticleVariant) variants.Add((ArticleVariant)item.Value);
                        device.Parameter.SetVariant(variants);                                      // Select a default variant

                        ArticleDevice article = null;
                        // The local predicates capture articleNr, so it must hold its final value
                        // before the Find calls below.
                        articleNr = device.Parameter.Number;

                        // Box and copy devices are looked up by their base article number instead
                        // of their own number.
                        if (device.Parameter is ArticleBoxDevice) articleNr = ((ArticleBoxDevice)device.Parameter).getBaseArticleNumber();
                        else if (device.Parameter is ArticleCopyDevice) articleNr = ((ArticleCopyDevice)device.Parameter).getBaseArticleNumber();

                        // When nothing matches, Find returns a default pair whose Value is null,
                        // so article stays null and the next list is tried. A value of another
                        // type throws InvalidCastException, which is swallowed, and the search
                        // moves on.
                        try { article = (ArticleDevice)(AllDevices.Find(articlePredicateDevice).Value); } catch (Exception) { }
                        try { if (null == article) article = (ArticleDevice)(AllFixDevices.Find(articlePredicateDeviceFix).Value); } catch (Exception) { }
                        try { if (null == article) article = (ArticleDevice)(AllBoxDevices.Find(articlePredicateDeviceBox).Value); } catch (Exception) { }

                        if (null != article)
                        {
                            ArticleDevice clipboard = new ArticleDevice();

                            // The old page values (the device's own pages when it had no variant)
                            // are copied onto the catalogue article before its page list replaces
                            // the device's, so values edited by the user carry over into the new
                            // layout.
                            clipboard.PageList = device.Parameter.m_PageListOld ?? device.Parameter.PageList;
                            article.TakeModifiedValuesFrom(clipboard);

                            device.Parameter.PageList = article.PageList;
                        }
                    }
                    // newSN is used when it is non-zero and SN otherwise. This overload fills only
                    // cells still at 0, so a serial number that came from the XML is kept.
                    device.SetMBusSecondaryAddressToSerialNumber(is_new_device ? SN : (0 < newSN) ? newSN : SN, device.Parameter);

                    device.UpdateArticleBindingList();
                    // A device still without a serial number takes SN, or newSN when SN is 0.
                    if (0 == device.SN) device.SN = 0 < SN ? SN : newSN;

                    // Example: with order 17 and an imported Order of 17, the import succeeds.
                    // With order 0, SN 0 and clone false, it never does.
                    if (clone || (0 < order && device.Order == order) || (0 < SN && device.SN == SN))
                    {
                        if (0 < newSN)
                        {
                            uint oldSN = device.SN;
                            device.SN = newSN;
                            // txt_Paste reports the old and new serial numbers when the device
                            // takes a number other than SN. txt_UseTemplate is used when newSN
                            // equals SN.
                            if (newSN != SN) StatusMessage = string.Format(Resources.Text("txt_Paste"), oldSN, newSN++);
                            else StatusMessage = string.Format(Resources.Text("txt_UseTemplate"), SN);
                            Log(StatusMessage);
                        }

                        success = true;
                    }

                    // In standalone mode the database is not consulted and the device counts as
                    // not in production.
                    device.IsInProduction = !Standalone && device.InProduction(Database, DatabaseName, DatabaseServer);
                }
                else
                {
                    // A device that exists here deserialized, but a later step failed, so the
                    // message reports both order numbers. With no device, the serializer's last
                    // error is reported instead.
                    if (null != device) errorMessage = string.Format(Resources.Text("txt_ImportError1"), order, device.Order);
                    else errorMessage = string.Format(Resources.Text("txt_ImportError2"), order, Serialization.LastErrorStatic());
                }
            }
            catch (Exception exc)
            {
                errorMessage = exc.ToString();
            }

            return success;
        }
        /// <summary>
        /// True when articleNr matches the card in either socket. It is false with no device, and
        /// LastErrorMessage is emptied on entry.
        /// </summary>
        public bool IsArticleCard(uint articleNr)
        {
            bool result = false;
            LastErrorMessage = "";

            try
            {
                if (null != Parameter)
                {
                    result = ((null != Parameter.Socket_1 && articleNr == Parameter.Socket_1.Number) || (null != Parameter.Socket_2 && articleNr == Parameter.Socket_2.Number));
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = exc.ToString();
            }

            return result;
        }
        /// <summary>
        /// Replaces the whole device. Default articles are added and the serial number is written
        /// into empty secondary address cells before the binding list is rebuilt. A null device or
        /// one numbered 0 changes nothing, and the argument is returned as given in every case.
        /// </summary>
        public Article AddArticle(ArticleDevice device)
        {
            if (null != device && 0 < device.Number)
            {
                Log(string.Format("AddArticle({0})", device.Name));

                if (null != Parameter)
                {
                    Log(string.Format("{0} : remove {1} {2} - {3}", SN, (Parameter is ArticleFixDevice) ? "ArticleFixDevice" : "ArticleDevice", Parameter.Number, Parameter.ShortName));
                }
                Log(string.Format("{0} : add ArticleDevice {1} - {2}", SN, device.Number, device.ShortName));

                // The Parameter setter drops the previous device together with its variant, cards
                // and options.
                Parameter = device;
                Parameter.AddDefaultArticles();
                SetMBusSecondaryAddressToSerialNumber(SN, Parameter);

                UpdateArticleBindingList();
            }

            return device;
        }
        /// <summary>
        /// Same steps as the ArticleDevice overload, plus a reset of the socket layer values on the
        /// cards the fix device brings along.
        /// </summary>
        public Article AddArticle(ArticleFixDevice device)
        {
            if (null != device && 0 < device.Number)
            {
                Log(string.Format("AddArticle({0})", device.Name));

                if (null != Parameter)
                {
                    Log(string.Format("{0} : remove {1} {2} - {3}", SN, (Parameter is ArticleFixDevice) ? "ArticleFixDevice" : "ArticleDevice", Parameter.Number, Parameter.ShortName));
                }
                Log(string.Format("{0} : add ArticleFixDevice {1} - {2}", SN, device.Number, device.ShortName));

                Parameter = device;

                Log("Keeping articles in ArticleFixDevice.");
                Parameter.AddDefaultArticles();
                SetMBusSecondaryAddressToSerialNumber(SN, Parameter);

                // Must run after AddDefaultArticles, which is where the sockets of a fix device
                // can be filled.
                UpdateSocketLayerPageValues();
                UpdateArticleBindingList();
            }

            return device;
        }
        /// <summary>
        /// Resets the layer of each socket-dependent info page. Socket 1 pages get LowerLimit and
        /// socket 2 pages get LowerLimit + 1, and each page's Value is set to its Layer. Parameter
        /// must be non-null.
        /// </summary>
        internal void UpdateSocketLayerPageValues()
        {
            if (null != Parameter.Socket_1)
            {
                foreach (Page p in Parameter.Socket_1.PageList)
                {
                    if (null != p) if (p is info_pagetyp && LayerDependsOnSocket((info_pagetyp)p))
                    {
                        info_pagetyp info = ((info_pagetyp)p);

                        info.LayerPage.Layer = info.LayerPage.LowerLimit;
                        info.LayerPage.Value = info.LayerPage.Layer;
                    }
                }
            }

            if (null != Parameter.Socket_2)
            {
                foreach (Page p in Parameter.Socket_2.PageList)
                {
                    if (null != p) if (p is info_pagetyp && LayerDependsOnSocket((info_pagetyp)p))
                    {
                        info_pagetyp info = ((info_pagetyp)p);

                        info.LayerPage.Layer = info.LayerPage.LowerLimit + 1;
                        info.LayerPage.Value = info.LayerPage.Layer;
                    }
                }
            }
        }
        /// <summary>
        /// True for info pages whose VirtualCell_ID is one of seven page kinds: the four bus pages
        /// MBus, Modbus, N2Open and BacNet, plus Inputs, Outputs and I_Out.
        /// </summary>
        internal bool LayerDependsOnSocket(info_pagetyp infoPage)
        {
            bool answer = false;

            answer = (
                       ((int)Page.EnumPages.MBus == infoPage.VirtualCell_ID)
                    || ((int)Page.EnumPages.Modbus == infoPage.VirtualCell_ID)
                    || ((int)Page.EnumPages.N2Open == infoPage.VirtualCell_ID)
                    || ((int)Page.EnumPages.BacNet == infoPage.VirtualCell_ID)
                    || ((int)Page.EnumPages.Inputs == infoPage.VirtualCell_ID)
                    || ((int)Page.EnumPages.Outputs == infoPage.VirtualCell_ID)
                    || ((int)Page.EnumPages.I_Out == infoPage.VirtualCell_ID)
                );

            return answer;
        }
        /// <summary>
        /// A variant is stored through AddOption, like an option, and only if the combination
        /// matrix allows it next to the device's base numbers. Returns null when it is rejected;
        /// the binding list is rebuilt either way.
        /// </summary>
        public Article AddArticle(ArticleVariant variant)
        {
            if (null != variant && 0 < variant.Number && null != Parameter)
            {
                Log(string.Format("AddArticle({0})", variant.Name));

                bool added = Article.CombinationMatrix.CanAdd(variant.Number, Parameter.ArticleBaseNumbers);

                if (added)
                {
                    Log(string.Format("{0} : add ArticleVariant {1} - {2} to device {3}, {4}.", SN, variant.Number, variant.ShortName, Parameter.Number, Parameter.ShortName));

                    Parameter.AddOption(variant);
                    SetMBusSecondaryAddressToSerialNumber(SN, Parameter);

                    // A newly added verification option can make the current temperatures invalid.
                    // In that case AssertTemperatureRange resets all four to the defaults.
                    AssertTemperatureRange();
                }
                else variant = null;

                UpdateArticleBindingList();
            }

            return variant;
        }
        /// <summary>
        /// Same steps as the variant overload: a combination check, then AddOption, a serial number
        /// write, a temperature check and a rebuild. Returns null when the option is rejected.
        /// </summary>
        public Article AddArticle(ArticleOption option)
        {
            if (null != option && 0 < option.Number && null != Parameter)
            {
                Log(string.Format("AddArticle({0})", option.Name));

                bool added = Article.CombinationMatrix.CanAdd(option.Number, Parameter.ArticleBaseNumbers);

                if (added)
                {
                    Log(string.Format("{0} : add ArticleOption {1} - {2} to device {3}, {4}.", SN, option.Number, option.ShortName, Parameter.Number, Parameter.ShortName));

                    Parameter.AddOption(option);
                    SetMBusSecondaryAddressToSerialNumber(SN, Parameter);

                    AssertTemperatureRange();
                }
                else option = null;

                UpdateArticleBindingList();
            }

            return option;
        }
        /// <summary>
        /// Returns null when both sockets are taken, when the combination matrix refuses the card,
        /// or when slot placement fails. The binding list is rebuilt only when a socket was free.
        /// </summary>
        public Article AddArticle(ArticleCard card)
        {
            if (null != card && 0 < card.Number && null != Parameter)
            {
                Log(string.Format("AddArticle({0})", card.Name));

                if (null == Parameter.Socket_1 || null == Parameter.Socket_2)
                {
                    bool fits = Article.CombinationMatrix.CanAdd(card.Number, Parameter.ArticleBaseNumbers);

                    if (fits)
                    {
                        bool success = AddArticleCard(card);
                        String status = string.Format("{0} : {5} ArticleCard {1} - {2} to device {3}, {4}.", SN, card.Number, card.ShortName, Parameter.Number, Parameter.ShortName, success ? "successfully added" : "failed to add");

                        if (success) SetMBusSecondaryAddressToSerialNumber(SN, Parameter);
                        else
                        {
                            // The summary line is put in front of the placement error that
                            // AddArticleCard left in LastErrorMessage, and both are logged.
                            LastErrorMessage = status + "\n" + LastErrorMessage;
                            Log(LastErrorMessage);
                            card = null;
                        }
                        Log(status);
                    }
                    else card = null;

                    UpdateArticleBindingList();
                }
                else 
                {
                    String status = string.Format("{0} : Rule prohibits to add ArticleCard {1} - {2} to device {3}, {4}.", SN, card.Number, card.ShortName, Parameter.Number, Parameter.ShortName);
                    card = null;
                }
            }

            return card;
        }
        /// <summary>
        /// Places the card into a socket according to its slot preferences. Failure shows up as a
        /// non-empty LastErrorMessage, and the sockets are written only when that message is still
        /// empty.
        /// </summary>
        internal bool AddArticleCard(ArticleCard card)
        {
            bool result = false;

            try
            {
                LastErrorMessage = "";
                // Both sockets taken is rejected first. Every later branch can therefore count on
                // at least one empty socket.
                if (null != Parameter.Socket_1 && null != Parameter.Socket_2)
                {
                    LastErrorMessage = string.Format("There is no empty slot available at device {0}, so card {1} can't be added. Please remove a card and try again.",
                        SN,
                        null != card ? card.Number.ToString() : "NULL"
                        );
                }
                else if (null == card)
                {
                    LastErrorMessage = string.Format("Can't add card (NULL) at device {0}.",
                        SN
                        );
                }
                else
                {
                    // The serial number is written into the card's own pages before placement, and
                    // it stays there even if placement fails.
                    SetMBusSecondaryAddressToSerialNumber(card);

                    ArticleCard socket_1 = Parameter.Socket_1;
                    ArticleCard socket_2 = Parameter.Socket_2;

                    // The card goes to its first preferred slot if that slot is empty, otherwise
                    // to its second preferred slot if that one is empty, and otherwise it tries to
                    // shift the card already mounted.
                    if (1 == card.FirstPreferedSlot && null == socket_1)
                    {
                        socket_1 = card;
                    }
                    else if (2 == card.FirstPreferedSlot && null == socket_2)
                    {
                        socket_2 = card;
                    }
                    else
                    {
                        if (1 == card.SecondPreferedSlot && null == socket_1)
                        {
                            socket_1 = card;
                        }
                        else if (2 == card.SecondPreferedSlot && null == socket_2)
                        {
                            socket_2 = card;
                        }
                        else
                        {
                            // A mounted card whose second preference is the other slot is moved
                            // there. That slot is always empty, because full sockets were rejected
                            // above. Example: socket 1 holds A with preferences 1 then 2, and a
                            // new card B prefers slot 1 for both. A moves to socket 2 and B takes
                            // socket 1.
                            if (1 == card.FirstPreferedSlot && null != socket_1 && 2 == socket_1.SecondPreferedSlot)
                            {
                                socket_2 = socket_1;
                                socket_1 = card;
                            }
                            else if (2 == card.FirstPreferedSlot && null != socket_2 && 1 == socket_2.SecondPreferedSlot)
                            {
                                socket_1 = socket_2;
                                socket_2 = card;
                            }
                            else
                            {
                                LastErrorMessage = string.Format("There is a conflict with already mounted cards at device {0}, so card {1} can't be added. Please remove a card and try again.",
                                    SN,
                                    card.Number
                                    );
                            }
                        }
                    }

                    // LastErrorMessage was emptied on entry, so an empty value here means no
                    // branch reported a conflict.
                    if (string.IsNullOrEmpty(LastErrorMessage))
                    {
                        Parameter.Socket_1 = socket_1;
                        if (null != Parameter.Socket_1)
                        {
                            // Bus pages on the socket 1 card get layer 0 and the value LowerLimit,
                            // which ties that card to the first bus layer.
                            foreach (Page pagetype in Parameter.Socket_1.PageList)
                            {
                                if (null != pagetype) if (pagetype is info_pagetyp && null != pagetype.LayerPage)
                                    {
                                        if ((int)Page.EnumPages.MBus == pagetype.VirtualCell_ID ||
                                            (int)Page.EnumPages.Modbus == pagetype.VirtualCell_ID ||
                                            (int)Page.EnumPages.N2Open == pagetype.VirtualCell_ID ||
                                            (int)Page.EnumPages.BacNet == pagetype.VirtualCell_ID)
                                        {
                                            pagetype.LayerPage.Layer = 0;
                                            pagetype.LayerPage.Value = pagetype.LayerPage.LowerLimit;
                                        }
                                    }
                            }
                        }

                        // Bus pages on the socket 2 card get layer 1 and the value LowerLimit + 1.
                        Parameter.Socket_2 = socket_2;
                        if (null != Parameter.Socket_2)
                        {
                            foreach (Page pagetype in Parameter.Socket_2.PageList)
                            {
                                if (null != pagetype) if (pagetype is info_pagetyp && null != pagetype.LayerPage)
                                    {
                                        if ((int)Page.EnumPages.MBus == pagetype.VirtualCell_ID ||
                                            (int)Page.EnumPages.Modbus == pagetype.VirtualCell_ID ||
                                            (int)Page.EnumPages.N2Open == pagetype.VirtualCell_ID ||
                                            (int)Page.EnumPages.BacNet == pagetype.VirtualCell_ID)
                                        {
                                            pagetype.LayerPage.Layer = 1;
                                            pagetype.LayerPage.Value = pagetype.LayerPage.LowerLimit + 1;
                                        }
                                    }
                            }
                        }

                        result = true;
                    }
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = exc.ToString();
            }
            return result;
        }
        /// <summary>
        /// Writes SN into the number cells, layers 0 to 2, at the matrix's secondary address
        /// position, for each 11000 info page of the article. Returns true when a cell was written.
        /// </summary>
        public bool SetMBusSecondaryAddressToSerialNumber(Article article)
        {
            bool result = false;

            try
            {
                if (null != article)
                {
                    int row = 0, column = 0;

                    foreach (Page page in article.PageList)
                    {
                        // Pages are checked one by one, and nothing is written while
                        // MatrixInterface is null. This overload overwrites the cells whatever
                        // value they already hold.
                        if (page is info_pagetyp && null != page.LayerPage && (int)Page.EnumPages.MBus == page.VirtualCell_ID && null != MatrixInterface)
                        {
                            if (MatrixInterface.GetMBusSecondaryCell(out row, out column))
                            {
                                for (int layer = 0; layer <= 2; layer++)
                                {
                                    string txt;
                                    // The cell is looked up only among this article's own pages.
                                    Page cell = Page.GetCell(row, column, layer, article.PageList, out txt);

                                    if (cell is nummer_pagetyp)
                                    {
                                        ((nummer_pagetyp)cell).Value = (int)SN;
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = exc.ToString();
            }

            return result;
        }
        /// <summary>
        /// Only number cells still at 0 are written, so a serial number already set by hand or by
        /// import is kept. MatrixInterface must be set, or the call throws and the exception lands
        /// in LastErrorMessage. Returns true when a cell was written.
        /// </summary>
        public bool SetMBusSecondaryAddressToSerialNumber(uint SN, ArticleDevice device)
        {
            bool result = false;

            try
            {
                int row, column;
                // The parameter SN hides the SN property, so the value passed in is written, not
                // this.SN.
                if (MatrixInterface.GetMBusSecondaryCell(out row, out column))
                {
                    List<Article.DevicePage> list = new List<Article.DevicePage>();
                    List<Article.DevicePage> secondaryAddressPages = new List<Article.DevicePage>();

                    // The pages at the secondary address position are collected first, and only
                    // those still at 0 are written in a second pass.
                    if (device.GetPageList(out list))
                    {
                        foreach (Article.DevicePage dp in list)
                        {
                            if (dp.ReferencedPage.Row == row && dp.ReferencedPage.Column == column)
                            {
                                secondaryAddressPages.Add(dp);
                            }
                        }
                        foreach (Article.DevicePage dp in secondaryAddressPages)
                        {
                            if (dp.ReferencedPage is nummer_pagetyp && 0 == ((nummer_pagetyp)dp.ReferencedPage).Value)
                            {
                                Log(string.Format("Set {0} ({1}/{2}) [Layer {3}] = {4}",
                                                        dp.ReferencedPage.Name, 
                                                        dp.ReferencedPage.Row, 
                                                        dp.ReferencedPage.Column, 
                                                        dp.ReferencedPage.Layer,
                                                        SN 
                                                        )
                                    );

                                ((nummer_pagetyp)dp.ReferencedPage).Value = (int)SN;
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = exc.ToString();
            }

            return result;
        }
        /// <summary>
        /// Opens the database when it is closed and asks for the state of this serial number.
        /// Without a database or a device, or with SN 0, nothing is queried. The stored flag is
        /// returned in every case, including after an exception.
        /// </summary>
        public bool InProduction(PriroRio.DB database, string name, string server)
        {
            try
            {
                if (null != database && null != Parameter && 0 < SN)
                {
                    if (!database.IsOpen()) database.OpenDB(name, server);
                    // Any state greater than 0 counts as in production, and the IsInProduction
                    // setter raises a change if the flag flips.
                    IsInProduction = (0 < (int)database.GetDeviceState((int)SN));
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = string.Format("Error - InProduction(...)\n{0}\n", exc.ToString());
            }

            return IsInProduction;
        }
        public Article GetArticle(uint nr)
        {
            return GetArticle(nr, 0);
        }
        /// <summary>
        /// Looks in the binding list first, so the result depends on the last rebuild. When nothing
        /// is found there, it asks the device for a default article with that number.
        /// </summary>
        public Article GetArticle(uint nr, uint ID)
        {
            Article result = null;

            try
            {
                foreach (Article article in m_ArticleBindingList)
                {
                    // An ID of 0 matches any InfoPageDebugID, and the first hit wins.
                    if (article.Number == nr && (0 == ID || article.InfoPageDebugID == ID))
                    {
                        result = article;
                        break;
                    }
                }

                // The variant object is returned in place of an option entry that carries the
                // variant's number.
                if (result is ArticleOption && null != Parameter.Variant && result.Number == Parameter.Variant.Number)
                {
                    result = Parameter.Variant;
                }

                if (null == result && null != Parameter)
                {
                    result = Parameter.GetDefaultArticle(nr);
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = string.Format("Error - Article GetArticle({1})\n{0}\n", exc.ToString(), nr);
            }

            return result;
        }

        /// <summary>
        /// The point's Y is used as the row and its X as the column.
        /// </summary>
        public Page GetCell(Point coordinate, int layer)
        {
            return GetCell(coordinate.Y, coordinate.X, layer);
        }

        public Page GetCell(int row, int column, int layer)
        {
            Page page = null;

            try
            {
                // Articles are searched in ArticleList order, device first, and the first article
                // that has the cell wins.
                foreach (Article article in ArticleList)
                {
                    // Each call overwrites LastErrorMessage, so after the loop it holds the text
                    // from the last article searched.
                    page = Page.GetCell(row, column, layer, article.PageList, out LastErrorMessage);
                    if (null != page) break;
                }
            }
            catch (Exception exc)
            {
                LastErrorMessage = string.Format("Error - bool GetCell({1}, {2})\n{0}\n", exc.ToString(), row, column);
            }

            return page;
        }
        /// <summary>
        /// Pages from all articles are pooled, so the unit lookup can use pages that belong to
        /// other articles. An empty string comes back on failure.
        /// </summary>
        public string GetUnit(Page page)
        {
            string unit = "";

            try
            {
                List<Page> list = new List<Page>();

                List<Article> temp = new List<Article>(Parameter.ArticleList);
                foreach (Article article in temp) list.AddRange(article.PageList);

                unit = page.GetUnit(list);
            }
            catch (Exception exc)
            {
                LastErrorMessage = string.Format("Error - bool GetUnit({1})\n{0}\n", exc.ToString(), page.Identifier);
            }

            return unit;
        }
        /// <summary>
        /// Returns a bit mask that is 0 when all checks pass: 1 for min below -40, 2 for max not
        /// above min, 4 for max above 200, 8 for diffMin not positive, 16 for diffMax not above
        /// diffMin, 32 when max - min is smaller than diffMax, and 64 for a verification-option
        /// breach. Each set bit adds a message to TemperaturErrors.
        /// </summary>
        public int VerifyTemperatureRange(int absoluteTempMin, int absoluteTempMax, int tempDiffMin, int tempDiffMax)
        {
            int errorCode = 0;

            TemperaturErrors = "";

            if (VerifyTemperatures)
            {
                if (absoluteTempMin < -40)
                {
                    errorCode |= 1;
                    TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_1")), absoluteTempMin);
                }
                if (!(absoluteTempMax > absoluteTempMin))
                {
                    errorCode |= 2;
                    TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_2")), absoluteTempMin, absoluteTempMax);
                }
                if (TEMPERATURE_AbsoluteMax < absoluteTempMax)
                {
                    errorCode |= 4;
                    TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_3")), absoluteTempMax);
                }
                if (!(tempDiffMin > 0))
                {
                    errorCode |= 8;
                    TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_4")), tempDiffMin);
                }
                if (!(tempDiffMax > tempDiffMin))
                {
                    errorCode |= 16;
                    TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_5")), tempDiffMin, tempDiffMax);
                }
                // Example: min 0, max 150 and diffMax 190 give 150 < 190, so bit 32 is set.
                if (absoluteTempMax < (absoluteTempMin + tempDiffMax))
                {
                    errorCode |= (32);
                    TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_6")), tempDiffMax, absoluteTempMax, absoluteTempMin);
                }

                // Without a device article there are no verification options to check.
                foreach (Article a in (null != Parameter) ? Parameter.ArticleList : new List<Article>())
                {
                    if (a is ArticleOption)
                    {
                        ArticleOption option = (ArticleOption)a;

                        // Only options in the Verification category numbered 50000 or above add
                        // the narrower check.
                        if (ArticleOption.EnumCategoryOption.Verification == option.Category && 50000 <= option.Number)
                        {
                            // With such an option, min must be at least 0, max at most 200, and
                            // diffMin between 3 and 200.
                            if (TEMPERATURE_AbsoluteMin > absoluteTempMin || TEMPERATURE_AbsoluteMax < absoluteTempMax || TEMPERATURE_DiffMinimum > tempDiffMin || TEMPERATURE_DiffMaximum < tempDiffMin)
                            {
                                errorCode |= (64);
                                TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_7")), option.ShortName);
                            }
                            // Only the first qualifying option is checked, so bit 64 is set at
                            // most once.
                            break;
                        }
                    }
                }
            }
            return errorCode;
        }
        /// <summary>
        /// Validates the current four limits and resets them all to the defaults when any check
        /// fails. Returns whether they were valid.
        /// </summary>
        public bool AssertTemperatureRange()
        {
            bool result = (0 == VerifyTemperatureRange(AbsoluteTempMin, AbsoluteTempMax, TempDiffMin, TempDiffMax));

            if (!result)
            {
                // The fields are written directly, bypassing the setters, so the defaults are not
                // checked again. Each change is raised by hand.
                m_AbsoluteTempMin = TEMPERATURE_AbsoluteMin;
                OnPropertyChanged<int>(() => AbsoluteTempMin);
                m_AbsoluteTempMax = TEMPERATURE_AbsoluteMax;
                OnPropertyChanged<int>(() => AbsoluteTempMax);
                m_TempDiffMin = TEMPERATURE_DiffMinimum;
                OnPropertyChanged<int>(() => TempDiffMin);
                m_TempDiffMax = TEMPERATURE_DiffMaximum;
                OnPropertyChanged<int>(() => TempDiffMax);
                // Appended after the failed check's messages, so TemperaturErrors ends with the
                // reset values, for example 0, 200, 3 and 200.
                TemperaturErrors += string.Format(string.Format("{0}; ", Resources.Text("Temperatur_8")), AbsoluteTempMin, AbsoluteTempMax, TempDiffMin, TempDiffMax);
                OnPropertyChanged<string>(() => TemperaturErrors);
            }

            return result;
        }

        #endregion Methods and Functions

        #region Unused

        public delegate void setText(string strText);

        #endregion Unused

    }
}
