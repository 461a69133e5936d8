/*
 * Supplies the API version, key and secret that requests are built with.
 */
namespace Mogade
{
    public interface IRequestContext
    {
        string ApiVersion { get; }
        string Secret { get; }
        string Key { get; }
    }
}
