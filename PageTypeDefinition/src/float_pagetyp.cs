/*
 * Holds a float value kept between a lower and an upper limit. It is read from a ';'-separated
 * byte record and written back as a decimal-point string. The constructor parses limits and value
 * with FromString, which strips the text to number characters through extractFloat, then tries
 * English and German number rules in that order. The limits are widened so the parsed value lies
 * within them. After that, the Value setter clamps every assignment, including those made by
 * takeValueFrom.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Diagnostics;
using SolraRo;
using System.Text;
using PriroRio;
using System.Globalization;
using System.Reflection;
using System.Resources;


namespace PageTypeDefinition
{
    [Serializable]
    public class float_pagetyp : Page
    {
        private float _fltLowerLimit;
        public float LowerLimit
        {
            get
            {
                return _fltLowerLimit;
            }
            set
            {
                _fltLowerLimit = value;
            }
        }

        private float _fltUpperLimit;
        public float UpperLimit
        {
            get
            {
                return _fltUpperLimit;
            }
            set
            {
                _fltUpperLimit = value;
            }
        }

        private float _fltValue;
        public float Value
        {
            get
            {
                return _fltValue;
            }
            // Clamping uses the limits at the moment of assignment, so later changes to LowerLimit
            // or UpperLimit do not re-clamp. While both limits are still 0, any value is stored as
            // 0. Example: with limits 0 and 10, setting 12 stores 10.
            set
            {
                
                if (value < this.LowerLimit)
                {
                    _fltValue = LowerLimit;
                }
                else if (this.UpperLimit < value)
                {
                    _fltValue = UpperLimit;
                }
                else
                {
                    _fltValue = value;
                }
            }
        }



        public override string ToString()
        {
            string result = base.ToString();
            return result + "\nLower limit:\t" + this.LowerLimit.ToString() + "\nUpper limit:\t" + this.UpperLimit.ToString() + "\nValue:\t" + this.Value.ToString() + "\nUnit:\t" + this.Unit;
        }

        public override string getMBusData()
        {
            string strDataMBus = "";
            // ToString uses the current culture, so a ',' decimal separator is turned into '.'.
            // Example: 1,5 gives "1.5;".
            strDataMBus += this.Value.ToString().Replace(',', '.');
            strDataMBus += ";";
            return strDataMBus;
        }

        public override Type ValueType
        {
            get
            {
                return typeof(float);
            }
        }

        public override Object ObjectValue
        {
            get
            {
                return Value;
            }
        }

        public override bool takeValueFrom(Page other)
        {
            bool bSuccess = false;
            try
            {
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    float_pagetyp pageother = (float_pagetyp)other;
                    // The copied value passes through this page's own setter, so it is clamped to
                    // this page's limits, not the other page's.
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



        public override bool copyValueFrom(Page other)
        {
            return this.takeValueFrom(other);
        }

        public override bool hasSameValue(Page other)
        {
            bool bSuccess = false;
            try
            {
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    float_pagetyp pageother = (float_pagetyp)other;
                    bSuccess = this.Value == pageother.Value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSuccess;
        }

        public override bool Equals(Page page)
        {
            bool Identical = false;
            // IsAssignableFrom lets subclass pages match here, unlike the exact-type check in
            // hasSameValue. base.Equals on the object overload must also hold.
            if (null != page && typeof(float_pagetyp).IsAssignableFrom(page.GetType()))
            {
                float_pagetyp fltpage = (float_pagetyp)page;
                Identical = base.Equals((object)page) && this.Value == fltpage.Value;
            }
            return Identical;
        }

        public float_pagetyp()
        {
        }

        public float_pagetyp(byte[] dataMBus)
            : base(dataMBus)
        {
            List<byte[]> splittedData = splitArray(dataMBus, (byte)';');
            // Fields 6 to 9 hold lower limit, upper limit, value and unit, so at least ten fields
            // are required. A missing or unreadable limit becomes float.MinValue or
            // float.MaxValue.
            if (10 <= splittedData.Count)
            {
                LowerLimit = this.FromString(Encoding.Default.GetString(splittedData[6]), float.MinValue);
                UpperLimit = this.FromString(Encoding.Default.GetString(splittedData[7]), float.MaxValue);
                if (UpperLimit < LowerLimit)
                {
                    Debug.WriteLine(String.Format("Out-Of-Range Error: upper limit ({0}) is below lower limit ({1}) -> set lower limit to upper limit...", UpperLimit.ToString(), LowerLimit.ToString()));
                    // Inverted limits collapse onto the upper limit, leaving a range of a single
                    // value.
                    LowerLimit = UpperLimit;
                }
                float tempValue = this.FromString(Encoding.Default.GetString(splittedData[8]).Replace(" ", ""), 0.0F);
                // The limits are widened to include the parsed value, so the assignment below
                // never clamps. Example: limits 0 and 10 with value 12 raise UpperLimit to 12.
                if (tempValue < LowerLimit)
                {
                    Debug.WriteLine(String.Format("Out-Of-Range Error: value ({0}) is below lower limit ({1}) -> set lower limit to value...", tempValue.ToString(), LowerLimit.ToString()));
                    LowerLimit = tempValue;
                }
                if (UpperLimit < tempValue)
                {
                    Debug.WriteLine(String.Format("Out-Of-Range Error: value ({0}) is above upper limit ({1}) -> set upper limit to value...", tempValue.ToString(), UpperLimit.ToString()));
                    UpperLimit = tempValue;
                }
                Value = tempValue;
                // The sequence "°/o" in the unit text is shown as "%".
                Unit = Encoding.Default.GetString(splittedData[9]).Replace("°/o", "%");
            }
            else
            {
                throw new Exception("float_pagetyp: Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
            }
            
        }

        public float FromString(string text, float defaultValue)
        {
            float value = defaultValue;
            try
            {
                // Text containing "overflow" keeps the default value and is not parsed.
                if (!text.Contains("overflow"))
                {
                    string strValue = extractFloat(text);
                    // NumberStyles.Float allows no thousands separator. So "12,5" fails under
                    // English rules and is then read as 12.5 under German rules, while "1.5"
                    // already succeeds under English rules.
                    if (Single.TryParse(strValue, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en"), out value))
                    { }
                    else if (Single.TryParse(strValue, NumberStyles.Float, CultureInfo.CreateSpecificCulture("de"), out value))
                    { }
                    else
                    {
                        // A failed TryParse has already set value to 0, so the default has to be
                        // restored here.
                        value = defaultValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null text makes Contains throw. The exception is shown and the default is
                // returned.
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return value;
        }

        /// <summary>
        /// Keeps only digits, '.', ',', '+', '-' and 'E', in their original order, dropping units
        /// and spaces. Example: "-3,2 V" becomes "-3,2". Returns null when no such character
        /// occurs, which makes both TryParse calls fail.
        /// </summary>
        private string extractFloat(string text)
        {
            string extractedFloat = null;
            try
            {
                for (int idx = 0; idx < text.Length; ++idx)
                {
                    if ('0' <= text[idx] && text[idx] <= '9' || ('.' == text[idx] || ',' == text[idx] || '-' == text[idx] || '+' == text[idx] || 'E' == text[idx]))
                    {
                        extractedFloat += text[idx];
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return extractedFloat;
        }
    }
}
