/*
 * Holds a date for a page, read from a ';'-separated byte record and written back as a "dd.MM.yy;"
 * string. The constructor takes the date from field 6. It uses field 7 to choose between the
 * stated year and the next occurrence of that day and month. takeValueFrom, copyValueFrom and
 * hasSameValue accept only another page of exactly this runtime type, and they show exceptions in
 * a message box instead of throwing.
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
    public class datum_pagetyp : Page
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



        public override string ToString()
        {
            string result = base.ToString();
            return result + "\nDate:\t" + Value.ToShortDateString();
        }

        public override string getMBusData()
        {
            // The d2 specifiers have no effect on string arguments. The two-digit width comes from
            // the dd, MM and yy patterns, and the trailing ';' ends the field.
            return String.Format("{0:d2}.{1:d2}.{2:d2};", Value.ToString("dd"), Value.ToString("MM"), Value.ToString("yy"));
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
                // The GetType equality check rejects subclasses and other page types. In that case
                // bSuccess stays false and Value is left unchanged.
                if (null != other && this.GetType().Equals(other.GetType()))
                {
                    datum_pagetyp pageother = (datum_pagetyp)other;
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
                    datum_pagetyp pageother = (datum_pagetyp)other;
                    // DateTime equality compares the time of day as well as the date.
                    bSuccess = Value == pageother.Value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Exception caught", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSuccess;
        }

        public datum_pagetyp()
        {
        }

        public datum_pagetyp(byte[] dataMBus)
            : base(dataMBus)
        {
            List<byte[]> splittedData = splitArray(dataMBus, (byte)';');
            // At least eight fields are needed because field 7 is read below. Fields 0 to 5 are
            // not read here.
            if (8 <= splittedData.Count)
            {
                string[] dateParts = Encoding.Default.GetString(splittedData[6]).Split(".".ToCharArray());
                if (3 <= dateParts.Length)
                {
                    string strDaysDiff = Encoding.Default.GetString(splittedData[7]);
                    // A '-' there makes the year be ignored: the date becomes the next occurrence
                    // of that day and month. A field 7 shorter than 2 characters has no '-' there.
                    if (2 > strDaysDiff.Length || '-' != strDaysDiff.Substring(strDaysDiff.Length - 2)[0])
                    {
                        // Field 6 is ordered day, month, year, and the two-digit year is added to
                        // 2000. Any part that fails to parse falls back to a fixed default instead
                        // of throwing.
                        string strYear =  dateParts[2];
                        string strMonth = dateParts[1];
                        string strDay =   dateParts[0];
                        int iYear;  if (!int.TryParse(strYear,   out iYear )) { iYear  = 14; }
                        int iMonth; if (!int.TryParse(strMonth,  out iMonth)) { iMonth =  1; }
                        int iDay;   if (!int.TryParse(strDay,    out iDay  )) { iDay   =  1; }
                        // A month or day that is out of range for that year makes the DateTime
                        // constructor throw ArgumentOutOfRangeException, and the exception leaves
                        // this constructor.
                        Value = new DateTime(iYear + 2000, iMonth, iDay);
                    }
                    else
                    {
                        // Here int.Parse throws on a non-numeric day or month, unlike the fallback
                        // branch above. If today is already past that day and month in the current
                        // year, AddYears moves the date into next year.
                        Value = new System.DateTime(System.DateTime.Today.Year, int.Parse(dateParts[1]), int.Parse(dateParts[0]));
                        if (Value < System.DateTime.Today)
                        {
                            Value = Value.AddYears(1);
                        }
                    }
                }
                else 
                {
                    throw new Exception("datum_pagetyp: Datum hat falsches Format:\n" + string.Join(".", dateParts) + "\n\n");
                }                
            }
            else
            {
                throw new Exception("ValidPage(datum_pagetyp): Zu wenige Parameter:\n" + Encoding.Default.GetString(dataMBus) + "\n\n");
            }
            
        }

    }
}
