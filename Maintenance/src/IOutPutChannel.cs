namespace Maintenance
{
    /// <summary>
    /// This interface defines all methods a logging channel must implement so
    /// the information can be transfered from the EventManager.
    /// </summary>
    public interface IOutPutChannel
    {
        /// <summary>
        /// This methode opens the pipe and makes it ready to use.
        /// </summary>
        void OpenChannel();

        /// <summary>
        /// This methode adds the EventData to the channel.
        /// </summary>
        /// <param name="evdEventData">The event data.</param>
        void addEntry(EventData evdEventData);

        /// <summary>
        /// This methode closes the channel and cleans up.
        /// </summary>
        void CloseChannel();
    }
}
