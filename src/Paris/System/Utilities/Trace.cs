/*
 * Both methods have empty bodies, so calls have no effect.
 */
namespace Paris.System.Utilities
{
    public static class Assert
    {
        static public void Throw(bool assertCondition, string message)
        {

        }

    }

    public static class Trace
    {
        static public void WriteLine(string i_sMessage)
        {

        }
    }

}
