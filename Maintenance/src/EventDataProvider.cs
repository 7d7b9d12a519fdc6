using System;
using System.Diagnostics;
namespace Maintenance
{
    /// <summary>
    /// Diese Klasse ist eine Facade Klasse die das erzeugen von Events erleichtert.
    /// </summary>
    public static class EventDataProvider
    {

        /// <summary>
        /// Der Event Provider erzeugt ein Event auf byasis der übergebenen Daten.
        /// </summary>
        /// <param name="evtType">Der Typ des Events.</param>
        /// <param name="intGroupType">Die Gruppennummer des Events</param>
        /// <param name="strMessage">Das Event selbst.</param>
        /// <returns>EventData das erzeugte Event.</returns>
        public static EventData getEventData(EventType evtType, uint intGroupType ,string strMessage)
        {
            EventData retVal = new EventData();


            retVal.TimeStamp = DateTime.Now;

            // The true argument asks for file and line information. Without debug symbols
            // GetFileName returns null and GetFileLineNumber returns 0.
            StackTrace stkAufrufer = new StackTrace(true);

            if (stkAufrufer.FrameCount > 1)
            {
                // Frame 0 is this method itself and frame 1 is its direct caller, so the recorded
                // location is where getEventData was called. Calling it through another helper
                // would record that helper instead.
                StackFrame sfDaten = stkAufrufer.GetFrame(1);

                retVal.FileName = sfDaten.GetFileName();
                retVal.LineNumber = sfDaten.GetFileLineNumber().ToString();
                retVal.MethodeName = sfDaten.GetMethod().Name;
            }

            retVal.EventDataType = evtType;
            retVal.EventDataGroupType = intGroupType;

            retVal.Message = strMessage;

            return retVal;

        }
    }
}
