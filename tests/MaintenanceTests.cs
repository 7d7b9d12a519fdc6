/*
 * Checks the EventManager singleton by making the test class itself an output channel and the
 * event control. Entries raised through Raise reach addEntry only while the pipe is attached and
 * both the type mask and the group mask let them through. ImportantEvents receives the list of
 * warnings that are still open. The manager is shared by every test in the run, so the first test
 * restores both masks and detaches the pipe in a finally block.
 */
using System.Collections.Generic;
using Maintenance;
using Xunit;

namespace Tests
{
    public class MaintenanceTests : IOutPutChannel, IEventManagerControl
    {
        /// <summary>
        /// Holds every entry the manager delivers while this object is a pipe, in order of arrival;
        /// the first test compares all of their messages at once.
        /// </summary>
        private readonly List<EventData> Received = new List<EventData>();
        /// <summary>
        /// Holds the last list handed over through ImportantEvents, and stays null until the
        /// manager sets it.
        /// </summary>
        private List<EventData> Important;
        private bool Open;

        public void OpenChannel() { Open = true; }

        public void addEntry(EventData evdEventData) { Received.Add(evdEventData); }

        public void CloseChannel() { Open = false; }

        public List<EventData> ImportantEvents { set { Important = value; } }

        /// <summary>
        /// Every event is raised from this one method, and the tests expect Raise as the method
        /// name recorded in the entry.
        /// </summary>
        private static void Raise(EventType type, uint group, string message)
        {
            EventManager.Instance.addEntry(EventDataProvider.getEventData(type, group, message));
        }

        [Fact]
        public void EventsReachTheChannelsTheMasksLetThrough()
        {
            EventManager manager = EventManager.Instance;
            manager.addPipe(this);
            Assert.True(Open);
            try
            {
                Raise(EventType.INFO, 1, "delivered");
                // The type mask is a flag set, and from here on INFO entries are dropped.
                manager.EventTypeMask = EventType.WARNING | EventType.ERROR;
                Raise(EventType.INFO, 1, "type masked");
                // Mask 0x0F lets group 0x02 through but not 0x10, as the next two raises show.
                manager.EventGroupMask = 0x0F;
                Raise(EventType.ERROR, 0x10, "group masked");
                Raise(EventType.ERROR, 0x02, "in group");
            }
            finally
            {
                manager.EventTypeMask = EventType.INFO | EventType.WARNING | EventType.ERROR;
                manager.EventGroupMask = 0xFFFFFFFF;
                manager.removePipe(this);
            }
            Assert.False(Open);
            // Raised after the pipe was removed, so it must not appear in Received.
            Raise(EventType.INFO, 1, "after removal");

            Assert.Equal(new[] { "delivered", "in group" }, Received.ConvertAll(e => e.Message));
            Assert.Equal("Raise", Received[0].MethodeName);
            // The entry text starts with the time stamp, the type and the group as two hex digits,
            // separated by tabs.
            Assert.StartsWith(Received[0].TimeStamp.ToString("yyyy.MM.dd HH:mm:ss") + "\tINFO\t01\t", Received[0].ToString());
        }

        [Fact]
        public void WarningIsImportantUntilALaterEventOfTheSamePlace()
        {
            EventManager.Instance.EventControl = this;
            Raise(EventType.WARNING, 0, "warning");
            Assert.Contains(Important, e => "warning" == e.Message);
            Raise(EventType.INFO, 0, "resolved");
            // A later event from the same method takes the warning off the important list.
            Assert.DoesNotContain(Important, e => "Raise" == e.MethodeName);
            EventManager.Instance.EventControl = null;
        }
    }
}
