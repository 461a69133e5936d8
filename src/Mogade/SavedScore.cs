/*
 * Groups the Ranks and Highs of one score into a single object.
 */
using Newtonsoft.Json;
using Microsoft.Xna.Framework;

namespace Mogade
{
    public class SavedScore
    {
        public Ranks Ranks { get; set; }
        public Highs Highs { get; set; }
    }
}
