/*
 * Models a plug-in card article: its category, terminal labels, function name, up to three
 * preferred slots and how many may sit in one device. Setting Number reads the instance limit from
 * the diagonal of the combination matrix reached through Article. Setting Category seeds a default
 * first slot, and Hints turns the stored text into display lines. The three slot bytes share
 * storage with one 32-bit value, and only that value is written to XML, so the slots persist
 * through PreferedSlotValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroRio;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Xml.Serialization;

namespace PageTypeDefinition
{
    [Serializable]
    public class ArticleCard : Article
    {
	public enum EnumCategoryCard
        {
            invalid,
            Bus,
            SensorSupply,
            Output,
            Input
        }

	/// <summary>
	/// Stays invalid until Category is first set; the Category setter checks it to decide whether
	/// to seed a default slot.
	/// </summary>
	private EnumCategoryCard m_Category = EnumCategoryCard.invalid;

	/// <summary>
	/// Lays the three slot bytes and a reserved byte over one UInt32 at the same storage, so
	/// writing a byte changes Value and the reverse. On a little-endian machine FirstPreferedSlot
	/// is the low byte: a first slot of 2 and a second slot of 3 give Value 0x0302, or 770.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
        public struct PreferedSlot
        {
            [FieldOffset(0)]
            public byte FirstPreferedSlot;
            [FieldOffset(1)]
            public byte SecondPreferedSlot;
            [FieldOffset(2)]
            public byte ThirdPreferedSlot;
            [FieldOffset(3)]
            public byte Reserved; // Reserved
            [FieldOffset(0)]
            public UInt32 Value;
        }

        public ArticleCard()
        {
            // The limit starts at one instance; the Number setter replaces it once a combination
            // matrix is loaded.
            ArticleType = EnumArticleType.Extension;
            MaxInstancesPerDevice = 1;
        }

	/// <summary>
	/// Hides rather than overrides the base property, so this setter runs only when the number is
	/// assigned through an ArticleCard-typed reference; assignments through Article skip the limit
	/// lookup.
	/// </summary>
	public new UInt32 Number
        {
            get
            {
                return base.Number;
            }

            set
            {
                base.Number = value;
                if (0 < Article.CombinationMatrix.ArticleMatrix.Count)
                {
                    // The diagonal cell, the article paired with itself, gives the per-device
                    // instance count; a cell of 2 lets two such cards coexist. While the matrix is
                    // empty, the limit keeps its previous value.
                    MaxInstancesPerDevice = (byte)Article.CombinationMatrix.ArticleMatrix[Number][Number];
                }
                else
                {
                    Debug.WriteLine("Article.CombinationMatrix.ArticleMatrix is empty!");
                }
            }
        }

	public EnumCategoryCard Category
        {
            get
            {
                return m_Category;
            }

            set
            {
		// The test reads the previous category. The first assignment always seeds the first slot,
		// even over a slot already set, and later ones seed it only while no slot is set. Bus
		// cards get slot 2 and every other category gets slot 1.
		if (EnumCategoryCard.invalid == m_Category || 0 == m_PreferedSlot.Value)
		{
                	m_PreferedSlot.FirstPreferedSlot = (byte)((EnumCategoryCard.Bus == value) ? 2 : 1);
                }

                m_Category = value;
            }
        }

        private string m_Terminal_1A_1 = "";

        public string Terminal_1A_1
        {
            get { return m_Terminal_1A_1; }
            set { m_Terminal_1A_1 = value; }
        }

        private string m_Terminal_1A_2 = "";

        public string Terminal_1A_2
        {
            get { return m_Terminal_1A_2; }
            set { m_Terminal_1A_2 = value; }
        }

        private string m_Terminal_1B_1 = "";

        public string Terminal_1B_1
        {
            get { return m_Terminal_1B_1; }
            set { m_Terminal_1B_1 = value; }
        }

        private string m_Terminal_1B_2 = "";

        public string Terminal_1B_2
        {
            get { return m_Terminal_1B_2; }
            set { m_Terminal_1B_2 = value; }
        }

        private string m_Terminal_2A_1 = "";

        public string Terminal_2A_1
        {
            get { return m_Terminal_2A_1; }
            set { m_Terminal_2A_1 = value; }
        }

        private string m_Terminal_2A_2 = "";

        public string Terminal_2A_2
        {
            get { return m_Terminal_2A_2; }
            set { m_Terminal_2A_2 = value; }
        }

        private string m_Terminal_S6_1 = "";

        public string Terminal_S6_1
        {
            get { return m_Terminal_S6_1; }
            set { m_Terminal_S6_1 = value; }
        }

        private string m_Terminal_S6_2 = "";

        public string Terminal_S6_2
        {
            get { return m_Terminal_S6_2; }
            set { m_Terminal_S6_2 = value; }
        }

        private string m_FunctionName = "";

        public string FunctionName
        {
            get { return m_FunctionName; }
            set { m_FunctionName = value; }
        }

        /// <summary>
        /// Starts with all slots zero, which the Category setter reads as no preferred slot chosen.
        /// </summary>
        private PreferedSlot m_PreferedSlot = new PreferedSlot { Value = 0 };

        /// <summary>
        /// The only slot member written to XML; the byte properties below are skipped by the
        /// serializer and restored through this packed value.
        /// </summary>
        public uint PreferedSlotValue
        {
            get { return m_PreferedSlot.Value; }
            set { m_PreferedSlot.Value = value; }
        }

	[XmlIgnore]
        public byte FirstPreferedSlot
        {
            get { return m_PreferedSlot.FirstPreferedSlot; }
            set { m_PreferedSlot.FirstPreferedSlot = value; }
        }

        [XmlIgnore]
        public byte SecondPreferedSlot
        {
            get { return m_PreferedSlot.SecondPreferedSlot; }
            set { m_PreferedSlot.SecondPreferedSlot = value; }
        }

        [XmlIgnore]
        public byte ThirdPreferedSlot
        {
            get { return m_PreferedSlot.ThirdPreferedSlot; }
            set { m_PreferedSlot.ThirdPreferedSlot = value; }
        }

        private byte m_MaxInstancesPerDevice;


        /// <summary>
        /// Not written to XML; it comes from the constructor default or from the matrix lookup when
        /// Number is set.
        /// </summary>
        [XmlIgnore]
        public byte MaxInstancesPerDevice
        {
            get { return m_MaxInstancesPerDevice; }
            set { m_MaxInstancesPerDevice = value; }
        }

        /// <summary>
        /// Builds five lines: the category label with the function name, then one line for each
        /// terminal pair 1A, 1B, 2A and S6. A new card with no text gives "Invalid, " followed by
        /// "1A : , " and so on. Any exception comes back as an extra line of text instead of being
        /// thrown.
        /// </summary>
        public override List<string> Hints()
        {
            List<string> hints = new List<string>();

            try
            {
                string category = "Category: ";

                // Bus shows as "Communication"; invalid and any undefined enum value show as
                // "Invalid".
                switch (Category)
                {
                    case EnumCategoryCard.Bus:
                        category = "Communication";
                        break;
                    case EnumCategoryCard.Input:
                        category = "Input";
                        break;
                    case EnumCategoryCard.Output:
                        category = "Output";
                        break;
                    case EnumCategoryCard.SensorSupply:
                        category = "Sensor Supply";
                        break;
                    default:
                        category = "Invalid";
                        break;
                }

                hints.Add(category + ", " + FunctionName);
                hints.Add("1A : " + Terminal_1A_1 + ", " + Terminal_1A_2);
                hints.Add("1B : " + Terminal_1B_1 + ", " + Terminal_1B_2);
                hints.Add("2A : " + Terminal_2A_1 + ", " + Terminal_2A_2);
                hints.Add("S6 : " + Terminal_S6_1 + ", " + Terminal_S6_2);
            }
            catch (Exception errorText)
            {
                hints.Add(errorText.ToString());
            }

            return hints;
        }
    }
}
