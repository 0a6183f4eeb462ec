namespace ValdeFen.GameBoost
{
    /// <summary>
    /// Delivers the callbacks queued by the native library; Update drains the queue.
    /// </summary>
    public interface IGameBoostCallbackHandler
    {
        void Update();
    }
}
