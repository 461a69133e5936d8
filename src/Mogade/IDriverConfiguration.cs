/*
 * Fluent setup for the driver: each method returns the configuration so calls can be chained.
 */
namespace Mogade
{
    using System;

    public interface IDriverConfiguration
    {
        IDriverConfiguration ConnectTo(string url);
        IDriverConfiguration ConnectToTest();
        IDriverConfiguration NetworkAvailableCheck(Func<bool> networkCheck);
    }
}
