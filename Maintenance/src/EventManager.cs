using System;
using System.Collections.Generic;
namespace Maintenance
{
    /// <summary>
    /// Die Klasse EventManager ist die zentrale Stelle für Logging auf dem Rechner.
    /// Sie liefer alle Events an alle angemeldeten OutputChannels weiter.
    /// Außerdem hat er Kontakt zu einem Dialog der die ImportantEvents darstellt.
    /// 
    /// 
    /// <remarks>
    /// Die Klasse implimentiert das IDisposable Interface um OutputChannels
    /// schließen zu können.
    /// </remarks>
    /// </summary>
    public sealed class EventManager : IDisposable
    {
        
        private bool _bolDisposed = false;

        /// <summary>
        /// Please use the instance property to get an object of the EventManger.
        /// </summary>
        private EventManager()
        {
            
        }

        /// <summary>
        /// Disables all pipes.
        /// </summary>
        ~EventManager()
        {
            Dispose();
        }

        
        /// <summary>
        /// Disables all currently open OutputChannels.
        /// </summary>
        public void Dispose()
        {
            
            if (! this._bolDisposed)
            {
                // Each channel is closed in its own try block so that one channel failing to close
                // does not stop the rest from closing.
                foreach (IOutPutChannel op in _arlPipes)
                {

                    //Close the channel
                    try
                    {
                        op.CloseChannel();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                // Setting the flag makes a second call, including the one from the finalizer, a
                // no-op.
                _bolDisposed = true;
                GC.SuppressFinalize(this);
            }
        }


        /// <summary>
        /// This parameter stores the EventTypes that the instance of a 
        /// EventManager should handle.
        /// </summary>
        private EventType _evtEventTypeMask = EventType.INFO | EventType.WARNING | EventType.ERROR;

        /// <summary>
        /// This parameter stores the EventGroupMask that the instance of a 
        /// EventManager should handle.
        /// The initial value is 11111111111111111111111111111111.
        /// </summary>
        private uint _intEventGroupMask = 0xFFFFFFFF;
        /// <summary>
        ///  Contains instances of logging channels. Information will be send to all channels.
        /// </summary>
        private List<IOutPutChannel> _arlPipes = new List<IOutPutChannel>(5);

        /// <summary>
        /// Contains a list of ImportantEvents. This information is used by a GUI, to show
        /// ImportantEvents.
        /// </summary>
        private List<EventData> _arlImportantEvents = new List<EventData>(100);

        /// <summary>
        /// contains a reference to a GUI component, that wants to display the important events.
        /// </summary>
        private IEventManagerControl _emcControl = null;

        /// <summary>
        /// Static single instance of EventManager.
        /// </summary>
        private static volatile EventManager _lgrLoggerInstance = new EventManager();
        /// <summary>
        /// Static helper protects instance from multithreading access.
        /// </summary>
        private static object _objSyncRoot = new object();



        /// <summary>
        /// This methode returns the single instance of the EventManager
        /// so its implemented as a singleton.
        /// </summary>
        public static EventManager Instance
        {

            get
            {
                // Double-checked locking on a volatile field. The field is already set by its
                // static initializer, so this path only creates an instance if the field is ever
                // null.
                if (_lgrLoggerInstance == null)
                {
                    lock (_objSyncRoot)
                    {
                        if (_lgrLoggerInstance == null)
                        {
                            _lgrLoggerInstance = new EventManager();
                        }
                    }

                }
                return _lgrLoggerInstance;
            }
        }


        /// <summary>
        /// Gets or sets a value of EventType which is a bitmask. To log all events this value should 
        /// be set to EventType.INFO | EventType.WARNING | EventType.ERROR. This is the default valeu.     
        /// </summary>
        public EventType EventTypeMask
        {
            get{ return _evtEventTypeMask;}
            set{_evtEventTypeMask = value;}
        }

        /// <summary>
        /// Gets or sets the value of the EventGroupMask whichs defines the event groups
        /// that should be logged.
        /// </summary>
        public uint EventGroupMask
        {
            get { return _intEventGroupMask; }
            set { _intEventGroupMask = value; }
        }

        /// <summary>
        /// Gets or sets a value with a reference of a GUI object with
        /// the required interface.
        /// If the important events changed, a reference to the new list will be send
        /// to the control object wo display the event list.
        /// </summary>
        public IEventManagerControl EventControl
        {
            set{ _emcControl = value;}
        }

        /// <summary>
        /// Add an OutputChannel to the EventMaster. The channel will be initialized
        /// before the method will return.
        /// </summary>
        /// <param name="opcPipe">The Pipe to add.</param>
        public void addPipe(IOutPutChannel opcPipe)
        {
            // The channel is added to the list before it is opened, so if OpenChannel throws the
            // channel stays registered without having been opened.
            lock (_arlPipes) _arlPipes.Add(opcPipe);
            opcPipe.OpenChannel();
        }

        /// <summary>
        /// Remove the given OutputChannel from the EventManager. The Channel will
        /// be closed before the method will return.
        /// </summary>
        /// <param name="opcPipe">The OutputChannel to remove</param>
        public void removePipe(IOutPutChannel opcPipe)
        {
            // CloseChannel runs only when the channel was actually registered; removing an unknown
            // or already removed channel does nothing.
            bool removed;
            lock (_arlPipes) removed = _arlPipes.Remove(opcPipe);
            if (removed)
            {
                opcPipe.CloseChannel();
                
            
            }
            
        }

        /// <summary>
        /// adds a EventData object to the EventManager and forwards it as needed.
        /// </summary>
        /// <param name="evdEventData">The Event data to process.</param>
        public void addEntry(EventData evdEventData)
        {
            

            bool dictionaryEntriesChanged = false;

            // The important-events list and the control reference are guarded by the shared lock;
            // the channels are fed after the lock is released.
            lock (_objSyncRoot)
            {
                dictionaryEntriesChanged = provideInformationForDictionary(evdEventData);

                if (dictionaryEntriesChanged && _emcControl != null)
                {
                    // The control receives the live list object, not a copy, so later changes made
                    // under the lock also show up in the list it already holds.
                    _emcControl.ImportantEvents = _arlImportantEvents;
                }


            }

            provideInformationForPipes(evdEventData);



            

        }

        /// <summary>
        /// This methode adds and removes events from the ImportantEventDictonary.
        /// </summary>
        /// <param name="evdEventData">The event to process.</param>
        /// <returns>True, if the dictonary was updated, false otherwise</returns>
        private bool provideInformationForDictionary(EventData evdEventData)
        {
            bool retVal = false;

            //Remove resolved events.
            if (_arlImportantEvents.Contains(evdEventData))
            {
                _arlImportantEvents.Remove(evdEventData);
                retVal = true;
            }

            //Add ERROR and WARNING events.
            if (!_arlImportantEvents.Contains(evdEventData) && (evdEventData.EventDataType > EventType.INFO))
            {
                _arlImportantEvents.Add(evdEventData);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Provides information to the logging channels like Logfile, Emaillogging, Eventlogging etc. 
        /// so the information will be forwarded adn stored.
        /// </summary>
        /// <param name="evdEventData">The event that should be logged.</param>
        private void provideInformationForPipes(EventData evdEventData)
        {
            // The channels are fed from a copy, so another thread may add or remove one meanwhile.
            IOutPutChannel[] pipes;
            lock (_arlPipes) pipes = _arlPipes.ToArray();
            foreach (IOutPutChannel opcPipe in pipes)
            {
                try
                {

                    //For every Pipe check, if EventTypeMask and EventGroupMask are transfering the data.
                    if (((evdEventData.EventDataType & _evtEventTypeMask) == evdEventData.EventDataType) &&
                        ((evdEventData.EventDataGroupType & _intEventGroupMask) == evdEventData.EventDataGroupType)
                        )
                    {
                       // Exceptions from a single channel are swallowed so that one failing
                       // channel cannot stop delivery to the others or reach the caller.
                       opcPipe.addEntry(evdEventData);
                    }
                }
                catch (Exception) { }
            }
        }
        
        
    }
}
