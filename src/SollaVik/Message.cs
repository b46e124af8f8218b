namespace SollaVik
{
    /// <summary>
    /// Base of every message sent through the Messenger. Listeners subscribe to the exact message
    /// class.
    /// </summary>
    public abstract class Message
    {
    }
}
