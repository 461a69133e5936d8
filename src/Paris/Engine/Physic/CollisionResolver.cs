/*
 * Bit flags naming collision categories; each value is a distinct power of two, so several can be
 * combined with | and tested with &.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Engine.Graphics;
using Paris.Engine.Types;

namespace Paris.Engine.Physic
{
    [Flags]
    public enum PlayfieldMask
    {
        /// <summary>
        /// ALL is a single bit of its own, not the union of the others.
        /// </summary>
        ALL         = (1 << 0),
        KID         = (1 << 1),
        CHOPPER     = (1 << 2)
    };

    [Flags]
    public enum CollisionMask
    {
        PLAYFIELD   = (1 << 0),//1
        KID         = (1 << 1),//2
        CHOPPER     = (1 << 2),//4
        TRIGGER     = (1 << 3),//8
        PICKUP      = (1 << 4),//0x10
        ENEMY       = (1 << 5),//0x20
        HOLE        = (1 << 6),//0x40
        PROJECTILE  = (1 << 7),//0x80
        PROPULSED   = (1 << 8),//0x100
        ENTITIES    = (1 << 9),//0x200
        PROJ_ENEMY  = (1 << 10),//0x400
    }
}
