/*
 * Read-only view of the configured service URL and network-availability check.
 */
namespace Mogade
{
    using System;

    public interface IDriverData
    {
        string Url { get; }
        Func<bool> NetworkCheck { get; }
    }
}
