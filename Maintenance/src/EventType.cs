using System;

namespace Maintenance
{
    /// <summary>
    /// Contains the different EventType possibilitys.
    /// </summary>
    [Flags]
    public enum EventType { INFO =1, WARNING=2, ERROR=4 };
}
