/*
 * Names draw priority levels and maps each to a layer depth value, where middle levels with
 * smaller values draw higher.
 */
namespace Paris
{
    public class PrioritySettings
    {
        public enum Priority
        {
            Unset = 0,
            UnderPlayfield,
            BottomMost,
            Bottom,
            Default,
            Top,
            TopMost,
            OverPlayfield,
            Count
        }

        /// <summary>
        /// Indexed by the enum's integer value; Count has no entry, so indices 0 to 7 are valid.
        /// </summary>
        public static readonly float[] RENDER_PRIORITY = {
                0.0f,    // Unset
                0.0f,    // Debug Under the Playfield
                0.8f,    // Bottom Most ( Background )
                0.6f,    // Bottom 
                0.4f,    // Default
                0.2f,    // Top
                0.0f,    // Topmost
                0.0f     // Debug Over the Playfield 
            };

        public const float RENDER_PRIORITY_RANGE = 0.2f;        
    }
}
