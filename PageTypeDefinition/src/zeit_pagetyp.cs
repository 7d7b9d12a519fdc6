/*
 * Holds a time of day, read as "HH:mm" from field 6 of a ';'-separated byte record and written
 * back as "HH:mm;". The parsed time is placed on the current date with zero seconds. Value
 * transfer and comparison accept only another page of exactly this runtime type, and they show
 * exceptions in a message box instead of throwing.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using SolraRo;
using System.Text;
using PriroRio;


namespace PageTypeDefinition
{
    /// <summary>
    /// This Class is just needed for loading old Test supply files (ST2-File-Format: *. ts2)
    /// </summary>
    [Serializable]
    public class zeit_pagetyp : Page
    {
        System.DateTime _dtmValue = new System.DateTime(1978, 7, 17);
        public System.DateTime Value
        {
            get
            {
                return _dtmValue;
            }
            set
            {
                _dtmValue = value;
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(System.DateTime);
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
                // Subclasses fail the exact-type check, which leaves Value unchanged and returns
                // false.
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    zeit_pagetyp pageother = (zeit_pagetyp)other;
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
                    zeit_pagetyp pageother = (zeit_pagetyp)other;
                    // The whole DateTime is compared, so the same time parsed on different days
                    // does not match.
                    bSuccess = Value == pageother.Value;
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
            // ToShortTimeString follows the current culture, unlike the fixed 24-hour HH:mm
            // pattern used by getMBusData.
            return result + "\nTime:\t" + Value.ToShortTimeString();
        }

        public override string getMBusData()
        {
            // The d2 specifiers have no effect on the string arguments; HH and mm already give
            // two-digit, 24-hour values. Example: half past two in the afternoon gives "14:30;".
            return String.Format("{0:d2}:{1:d2};", Value.ToString("HH"), Value.ToString("mm"));
        }

        public zeit_pagetyp()
        {
        }

        public zeit_pagetyp(byte[] dataMBus)
            : base(dataMBus)
        {
            List<byte[]> splittedData = splitArray(dataMBus, (byte)';');
            // Eight fields are required, although only field 6 is read here.
            if (8 <= splittedData.Count)
            {
                string[] timeParts = Encoding.Default.GetString(splittedData[6]).Split(":".ToCharArray());
                if (2 <= timeParts.Length)
                {
                    // int.Parse throws on a non-numeric part, and the DateTime constructor throws
                    // on an hour above 23 or a minute above 59. Any parts after the second ':' are
                    // ignored.
                    Value = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, int.Parse(timeParts[0]), int.Parse(timeParts[1]), 0);
                }
                else
                {
                    throw new Exception("zeit_pagetyp: Datum Zeittrennung ist falsch:\n" + string.Join(":", timeParts) + "\n\n");                                     
                }
            }
            else
            {
                throw new Exception("ValidPage(zeit_pagetyp): Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");                    
            }            
        }
    }
}
