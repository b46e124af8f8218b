namespace Zalvivo.Events
{
    /// <summary>
    /// An event that the EventManager updates every frame between AddToUpdate and RemoveFromUpdate.
    /// </summary>
    public interface IUpdateableEvent
    {
        void Update(float deltaTime);
    }
}
