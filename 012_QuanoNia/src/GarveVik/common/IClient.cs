/*
 * Declares a client contract with one operation, disconnecting.
 */
namespace GarveVik.common
{
    using QuanoNia.Client;

    public interface IClient
    {
        void Disconnect();
    }
}
