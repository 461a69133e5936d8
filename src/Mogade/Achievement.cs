/*
 * Plain data holder pairing an achievement identifier with its point value.
 */
namespace Mogade
{
    public class Achievement
    {
        public string Id { get; set; }
        public int Points { get; set; }
    }
}
