/*
 * A scenery object that registers for the Die message and switches from animation 0 to animation 1
 * when it arrives; Reset puts it back on animation 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics.Animations;
using Paris.System.Helper;
using Paris.Engine;
using Paris.Engine.Messaging;

namespace Paris.Game.Actor
{
    public class Scientist : AnimatedGameObject
    {
        public override void Init()
        {
            base.Init();
            LinkMessage((int)MessageType.Die);
        }

        public override void Reset()
        {
            base.Reset();
            Animator.CurrentAnimation = 0;
        }

        public override void ProcessMessage(ParisObject i_sender, int i_messageType, MessageExtraInfo i_param)
        {
            base.ProcessMessage(i_sender, i_messageType, i_param);

            switch ((MessageType)i_messageType)
            {
                case MessageType.Die:
                    // Only the first Die changes the animation; later ones, or any that arrive
                    // while another animation is set, are ignored.
                    if (Animator.CurrentAnimation == 0)
                    {
                        Animator.CurrentAnimation = 1;
                    }
                    break;
            }
        }
    }
}
