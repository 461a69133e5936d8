/*
 * Names the arrow's two animations, numbered 0 and 1 in declaration order.
 */
namespace Paris.Engine.AnimationData
{
    public enum ArrowAnimList
    {
        Moretext, Select
    }

}
