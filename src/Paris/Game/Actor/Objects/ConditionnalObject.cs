/*
 * Controls whether a placed animated object is shown, based on a condition picked in the editor.
 * Reset applies the condition each time the object resets, and only outside editor mode. The
 * condition is either player one's controller type or the current localisation language.
 */
using System;
using System.ComponentModel;
using Paris.Engine;
using Paris.Engine.GameObject;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.System.Localisation;
using Paris.Game.Controller;
using Paris.System.Input;

namespace Paris.Game.Actor.Objects
{
    public class ConditionnalObject : AnimatedGameObject
    {
        /// <summary>
        /// The enum values are stored as ints through VisibilityCondition, so their order matters
        /// to saved data.
        /// </summary>
        public enum VisibleCondition
        {
            None = 0,
            OnlyKeyboard,
            OnlyFrench,
        }

        private const Int32 LANGUAGE_FRENCH = 1;

        private VisibleCondition m_visibilityCondition;

        public ConditionnalObject()
            : base()
        {
        }

        /// <summary>
        /// Exposed as an int so the editor property grid can edit it through the enum converter.
        /// The setter casts any int without checking it, and an undefined value falls to the
        /// default case in Reset.
        /// </summary>
        [EnumType(typeof(VisibleCondition))]
        [TypeConverter(typeof(EnumTypeConverter))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Class)]
        [Category("Class")]
        [Description("Condition for object to be visible")]
        public int VisibilityCondition
        {
            get
            {
                return (int)m_visibilityCondition;
            }
            set
            {
                m_visibilityCondition = (VisibleCondition)value;
            }
        }

        public override void Reset()
        {
            base.Reset();

            if (!ContextManager.Singleton().EditorMode)
            {
                // Visibility is set after base.Reset, so it overrides whatever the base reset
                // left. The default case leaves the visibility unchanged.
                switch (m_visibilityCondition)
                {
                    case VisibleCondition.OnlyKeyboard:
                        PlayerController pc1 = GameInfo.Singleton.Players[0].m_controller;
                        // Gamepads are the input types from IT_Controller1 to IT_Controller4. Any
                        // other type, such as the keyboard, keeps the object visible.
                        bool isJoypad = (pc1.GetControllerType() >= InputManager.InputType.IT_Controller1 && pc1.GetControllerType() <= InputManager.InputType.IT_Controller4);
                        Animator.Visible = !isJoypad;
                        break;
                    case VisibleCondition.OnlyFrench:
                        Animator.Visible = LocManager.Singleton.CurrentLanguage == LANGUAGE_FRENCH;
                        break;
                    case VisibleCondition.None:
                        Animator.Visible = true;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
