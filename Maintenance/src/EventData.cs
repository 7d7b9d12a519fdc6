using System;

namespace Maintenance
{
    /// <summary>
    ///  Die Klasse EventData enthält alle wichtigen Informationen für ein logbaren Ereignis.
    /// </summary>
    [Serializable]
    public class EventData
    {
        /// <summary>
        /// Der Zeitstempel wann das Event aufgetreten ist
        /// </summary>
        private DateTime _dtmTimeStamp;

        /// <summary>
        /// Der Event TYP
        /// </summary>
        private EventType _evtEventType;

        /// <summary>
        /// Der Group Wert
        /// </summary>
        private uint _intGroupType;

        /// <summary>
        /// Welcher Datei stammt das Event
        /// </summary>
        private string _strFileName;

        /// <summary>
        /// Aus welcher Zeilenummer stammt das Event
        /// </summary>
        private string _strLineNumber;

        /// <summary>
        /// Aus welcher Methode stammt das Event.
        /// </summary>
        private string _strMethodeName;

        /// <summary>
        /// Der Log Nachricht.
        /// </summary>
        private string _strMessage;

        /// <summary>
        /// Der Standard Konstruktor.
        /// </summary>
        public EventData()
        {
            // The constructor fills every field, so a default instance never holds a null string
            // and ToString always has a value for each column.
            _dtmTimeStamp = new DateTime(1978, 7, 17);
            _evtEventType = EventType.INFO;
            _intGroupType = 0;
            _strFileName = "";
            _strLineNumber = "";
            _strMethodeName = "";
            _strMessage = "";
        }

        /// <summary>
        ///Diese Method erzeugt eine Textuelle Repräsentation der Dateninformationen.
        /// </summary>
        /// <returns>Textuelle repräsentation</returns>
        public override string ToString()
        {
            // Produces one tab-separated line with seven columns. The group is written as
            // uppercase hex padded to at least two digits, so group 10 gives "0A" and group 300
            // gives "12C".
            return _dtmTimeStamp.ToString("yyyy.MM.dd HH:mm:ss") + "\t" +
                    _evtEventType.ToString() + "\t" +
                    _intGroupType.ToString("X").PadLeft(2, '0') + "\t" +
                    _strFileName + "\t" +
                    _strLineNumber + "\t" +
                    _strMethodeName + "\t" +
                    _strMessage;
        }

        /// <summary>
        /// This generates the hash code of a Event object.
        /// </summary>
        /// <returns>Hashcode for event object</returns>
        public override int GetHashCode()
        {
            // Only FileName and MethodeName feed the hash, matching Equals, so two events from the
            // same method in the same file hash alike even when type, time or message differ. If
            // either name is null the hash stays 17.
            int hash = 17;

            // Both names must be non-null before GetHashCode is called on them; otherwise the
            // constant seed is returned instead of throwing.
            if (FileName != null && MethodeName != null)
            {
                hash = hash * 37 + FileName.GetHashCode();
                hash = hash * 37 + MethodeName.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// This method checks, if toCompare is equal to the current object.
        /// The test is based on a methode and filename equality check.
        /// </summary>
        /// <param name="obj">The object to check against.</param>
        /// <returns>true if equal, else false</returns>
        public override bool Equals(object obj)
        {
            // Equality deliberately ignores time, type, group, line and message: an event counts
            // as equal to any other event raised from the same file and method.
            bool retVal = false;
            try
            {

                // A null obj gives a null reference here and a wrong type throws
                // InvalidCastException; both are swallowed by the catch below, so Equals returns
                // false for them rather than throwing.
                EventData toCompare = (EventData)obj;

                // String equality is by value and case-sensitive; two null names also compare
                // equal.
                if ((FileName == toCompare.FileName) && (MethodeName == toCompare.MethodeName))
                {
                    retVal = true;
                }

            }
            catch (Exception) { }
            
            return retVal;
            
        }

        

        /// <summary>
        /// Der Zeitstempel wann sie Event aufgetreten ist.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _dtmTimeStamp; }
            set { _dtmTimeStamp = value; }
        }

        /// <summary>
        ///Der Art des Events
        /// </summary>
        public EventType EventDataType
        {
            get { return _evtEventType; }
            set { _evtEventType = value; }
        }

        /// <summary>
        /// Der Group wert.
        /// </summary>
        public uint EventDataGroupType
        {
            get { return _intGroupType; }
            set { _intGroupType = value; }
        }

        /// <summary>
        /// Der Dateinamen wo das Event aufgetreten ist.
        /// </summary>
        public string FileName
        {
            get { return _strFileName; }
            set { _strFileName = value; }
        }

        /// <summary>
        /// Der Zeilenummer wo das Event aufgetreten ist.
        /// </summary>
        public string LineNumber
        {
            get { return _strLineNumber; }
            set { _strLineNumber = value; }
        }

        /// <summary>
        /// Der Methodenname wo das Event aufgetreten ist.
        /// </summary>
        public string MethodeName
        {
            get { return _strMethodeName; }
            set { _strMethodeName = value; }
        }

        /// <summary>
        /// Die Nachricht des Events.
        /// </summary>
        public string Message
        {
            get { return _strMessage; }
            set { _strMessage = value; }
        }

        
       
    }
}
