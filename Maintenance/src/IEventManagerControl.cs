using System.Collections.Generic;

namespace Maintenance
{
    /// <summary>
    /// This interface defines all the method and data returns needed by the
    /// EventManager.
    /// </summary>
    public interface IEventManagerControl
    {

        /// <summary>
        /// This parameter has a reference to a list with all important events.
        /// </summary>
        List<EventData> ImportantEvents { set; }

    }
}
