namespace BribeRo.serviceinterfaces
{
    /// <summary>
    ///     The base of the callback contracts, so the subscription queues hold any of them.
    /// </summary>
    public interface IBaseCallback
    {
    }
}
