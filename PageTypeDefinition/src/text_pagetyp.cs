/*
 * Holds a plain text value taken from field 6 of a ';'-separated byte record. It adds an empty
 * string to the M-Bus data. takeValueFrom, copyValueFrom and hasSameValue accept only another page
 * of exactly this runtime type, and they show any exception in a message box.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using SolraRo;
using System.Text;
using PriroRio;


namespace PageTypeDefinition
{
    [Serializable]
    public class text_pagetyp : Page
    {
        private string _strValue;
        public string Value
        {
            get
            {
                return _strValue;
            }
            set
            {
                _strValue = value;
            }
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
                return Value;
            }
        }

        public override bool takeValueFrom(Page other)
        {
            bool bSuccess = false;
            try
            {
                // The exact runtime-type check rejects subclasses. When it fails, Value stays
                // unchanged and false is returned.
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    text_pagetyp pageother = (text_pagetyp)other;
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
                    text_pagetyp pageother = (text_pagetyp)other;
                    // String equality is ordinal and treats two null values as equal.
                    bSuccess = this.Value == pageother.Value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSuccess;
        }



        public override string ToString()
        {
            string result = base.ToString();
            // A null Value appends nothing after the label.
            return result + "\nValue:\t" + Value;
        }

        public override string getMBusData()
        {
            // The empty result adds no field, not even a ';' separator, to the M-Bus data.
            return "";
        }

        public text_pagetyp()
        {
        }

        public text_pagetyp(byte[] dataMBus)
            : base(dataMBus)
        {
            List<byte[]> splittedData = splitArray(dataMBus, (byte)';');
            // Seven fields are enough because only field 6 is read. The text is kept as decoded,
            // with its spaces untouched.
            if (7 <= splittedData.Count)
            {
                // Encoding.Default decodes the bytes with the platform's default encoding.
                Value = Encoding.Default.GetString(splittedData[6]);
            }
            else
            {
                throw new Exception("text_pagetyp: Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
            }            
        }
    }
}
