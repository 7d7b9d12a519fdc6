using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;


namespace PageTypeDefinition
{
    [Serializable]
    public class counter_pagetyp : Page
    {
        private string m_MeterReading = ""; public string MeterReading
        {
            get { return m_MeterReading; }
            set
            {
                // The digits after the first '.' or ',' set AfterPointDigits, at most 3, before
                // Format pads B to that width. Example: "12.050" keeps 3 digits and is stored as 12,
                // separator, 050.
                String[] splittedValue = value.Split(new char[] { '.', ',' });
                AfterPointDigits = (uint)((1 < splittedValue.Length) ? Math.Min(3, splittedValue[1].Length) : 0); // First Digits after point are valid -> only one few later format
                // Format uses the installed UI culture's decimal separator, so the stored string
                // may contain ','. TryParse accepts both separators.
                m_MeterReading = Format(value);
            }
        }
        public string Value 
        {
            get { return MeterReading; }
            set { MeterReading = value; }
        }

        private string m_HighResolutionRest = ""; public string HighResolutionRest { get { return m_HighResolutionRest; } set { m_HighResolutionRest = value; } }
        /// <summary>
        /// Not serialized. It is rebuilt whenever MeterReading is assigned, including during
        /// deserialization.
        /// </summary>
        private uint m_AfterPointDigits = 0; [XmlIgnore] public uint AfterPointDigits { get { return m_AfterPointDigits; } internal set { m_AfterPointDigits = value; } }
 
        
        public override string ToString()
        {
            string result = base.ToString();
            return result + "\nValue:\t" + Value.ToString() + "\nUnit:\t" + this.Unit + "\nHighSolutionRest:\t" + this.HighResolutionRest;
        }

        public override string getMBusData()
        {
            string strDataMBus = "";
            uint valueBeforePoint = 0;
            uint valueAfterPoint = 0;
                if (TryParse(m_MeterReading, out valueBeforePoint, out valueAfterPoint))
                {
                    // Always written with '.', regardless of the stored separator. Example:
                    // "12,050" gives "12.050;".
                    strDataMBus = string.Format("{0}.{1};", valueBeforePoint, valueAfterPoint.ToString(new string('0', (int)AfterPointDigits)));
                }
            return strDataMBus;
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public override Object ObjectValue
        {
            get
            {
                return MeterReading;
            }
        }

        public override bool takeValueFrom(Page other)
        {
            bool bSuccess = false;
            try
            {
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    counter_pagetyp pageother = (counter_pagetyp)other;
                    Value = pageother.Value;
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSuccess;
        }

        

        public override bool hasSameValue(Page other)
        {
            bool bSuccess = false;
            try
            {
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    counter_pagetyp pageother = (counter_pagetyp)other;
                    // Compares the formatted strings, so "12.5" and "12.50" differ.
                    bSuccess = this.Value == pageother.Value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSuccess;
        }

        public override bool copyValueFrom(Page other)
        {
            return this.takeValueFrom(other);
        }

        public counter_pagetyp()
        {
        }

        public counter_pagetyp(byte[] dataMBus)
            : base(dataMBus)
        {
            List<byte[]> splittedData = splitArray(dataMBus, (byte)';');
            if (9 <= splittedData.Count)
            {
                string strMeterReading = Encoding.Default.GetString(splittedData[6]).Replace(" ", "");
                string[] strSplitMeterReading = strMeterReading.Split(new char[] { '.' });
                // Also set by the MeterReading setter, which recomputes it from the same string.
                AfterPointDigits = (uint)((1 < strSplitMeterReading.Length) ? strSplitMeterReading[1].Length : 0); // First Digits after point are valid -> only one few later format
                this.MeterReading = strMeterReading;
                // Dots in the rest are replaced by spaces.
                this.HighResolutionRest = Encoding.Default.GetString(splittedData[7]).Replace('.', ' ');
                this.Unit = Encoding.Default.GetString(splittedData[8]).Replace("°/o", "%");
            }
            else
            {
                throw new Exception("counter_pagetyp: Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
            }
            
        }

        /// <summary>
        /// Max: 10 million and 10 thousand => Ah && Bh are valid uints
        /// </summary>
        /// <param name="value">Value to be parsed</param>
        /// <param name="A">Part of value before point</param>
        /// <param name="B">Part of value after point</param>
        /// <returns>True if parsing was succesfully</returns>
        public static bool TryParse(string value, out uint A, out uint B)
        {
            bool bSuccess = false;
            A = 0; B = 0;
            try
            {
                // Only the first two parts are used. A null value throws, and the method returns
                // false.
                string[] parts = value.Split(new char[] { '.', ',' });
                switch (parts.Length)
                {
                    case 0:
                        A = 0;
                        break;
                    case 1: // Input = ""    
                        if (!uint.TryParse(parts[0], out A)) // Input = ""    => A = 0;
                        {
                            A = 0;
                        }
                        break;
                    default:
                        if (!uint.TryParse(parts[0], out A)) // Input = " bla bla.0"  => A = 0;
                        {
                            A = 0;
                        }
                        if (!uint.TryParse(parts[1].Substring(0, Math.Min(3, parts[1].Length)), out B)) // Input = " bla bla."    => B = 0;
                        {            //  ^^^^^^^^^^^^^^^^^^
                            B = 0;   //  Patch to simulate new AfterPointDigits by making float-two-after-point
                        }            // vvvvvvvvvvvvvvvvvvvv
                        break;       //     Input = "0.xx"    => B = [1...99], 
                }                    //     Input = "0.xxx"   => B = [1...999]
                // Overflow wraps without notice: A keeps its last 7 digits, and B is read from the
                // first 3 digits after the point. Example: "123456789.1234" gives A 3456789 and
                // B 123. Leading zeros of B are lost
                // ("1.05" gives B 5), and Format restores them through AfterPointDigits.
                A = A % 10000000; // Max: 10 million and 10 thousand
                B = B % 1000;     //   == 7 (+1) digits: 99,999 999.999 (one digit suppressed far from point)
                bSuccess = true;
            }
            catch (Exception)
            {
                // ignore
            }
            return bSuccess;
        }



        /// <summary>
        /// Formats the Value-String for displaying and communicating
        /// to the emitter (also for sealing count as example)
        /// </summary>
        /// <param name="value">New Value (which is valid typically in form "0.001")</param>
        /// <returns>Formatted: leading zeros are suppressed, AfterPointDigits ...</returns>
        public string Format(string value)
        {
            string strFormat = "";
            uint A = 0;
            uint B = 0;
            // A null or empty value gives "".
            if (null != value && 0 < value.Length &&
                counter_pagetyp.TryParse(value, out A, out B))
            {
                strFormat = string.Format("{0}{1}{2}", A, CultureInfo.InstalledUICulture.NumberFormat.NumberDecimalSeparator, B.ToString(new string('0', (int)this.AfterPointDigits)));
            }
            return strFormat;
        }
    }
}
