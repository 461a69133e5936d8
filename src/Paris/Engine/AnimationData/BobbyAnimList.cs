/*
 * Names the kid's animations, numbered in declaration order: each move, then the same move once
 * hit.
 */
namespace Paris.Engine.AnimationData
{
    public enum BobbyAnimList
    {
        Idle, Jump, Walk, Die_Idle, Die_Jump, Die_Walk
    }

}
