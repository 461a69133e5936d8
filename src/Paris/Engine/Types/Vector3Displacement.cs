/*
 * Moves a point each tick by a per-axis speed that Acceleration drives toward MaxSpeed. MaxSpeed
 * acts as each axis's target speed and can be approached from either side. The position then
 * advances by the new speed times the elapsed seconds.
 */
using Microsoft.Xna.Framework;
using System;

namespace Paris.Engine.Types
{
    public class Vector3Displacement
    {
        private Vector3 m_vPosition = Vector3.Zero;
        private Vector3 m_vAcceleration = Vector3.Zero;
        private Vector3 m_vSpeed = Vector3.Zero;
        private Vector3 m_vMaxSpeed = Vector3.Zero;

        public Vector3Displacement()
        {
        }

        public Vector3 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        public Vector3 Speed
        {
            get { return m_vSpeed; }
            set { m_vSpeed = value; }
        }

        public Vector3 Acceleration
        {
            get { return m_vAcceleration; }
            set { m_vAcceleration = value; }
        }

        public Vector3 MaxSpeed
        {
            get { return m_vMaxSpeed; }
            set { m_vMaxSpeed = value; }
        }

        public void Tick(GameTime i_gameTime)
        {
            m_vSpeed.X = UpdateSpeed(i_gameTime, m_vSpeed.X, m_vAcceleration.X, m_vMaxSpeed.X);
            m_vSpeed.Y = UpdateSpeed(i_gameTime, m_vSpeed.Y, m_vAcceleration.Y, m_vMaxSpeed.Y);
            m_vSpeed.Z = UpdateSpeed(i_gameTime, m_vSpeed.Z, m_vAcceleration.Z, m_vMaxSpeed.Z);


            Position += Speed * (float)i_gameTime.ElapsedGameTime.TotalSeconds;
        }

        private float UpdateSpeed(GameTime i_gameTime, float i_fSpeed, float i_fAcceleration, float i_fMaxSpeed)
        {
            if (i_fAcceleration != 0)
            {
                // Speed heads toward the target from below or above; for example, speed 0, max 10,
                // acceleration 4 and 0.5 s give 2, while a starting speed of 12 gives 10.
                float acceleration = i_fSpeed < i_fMaxSpeed ? Math.Abs(i_fAcceleration) : -Math.Abs(i_fAcceleration);

                i_fSpeed += acceleration * (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                if ((acceleration > 0 && i_fSpeed > i_fMaxSpeed) || (acceleration < 0 && i_fSpeed < i_fMaxSpeed))
                {
                    // Stops exactly at the target rather than passing it.
                    i_fSpeed = i_fMaxSpeed;
                }
            }
            else
            {
                // Zero acceleration snaps the speed to MaxSpeed at once.
                i_fSpeed = i_fMaxSpeed;
            }

            return i_fSpeed;
        }
    }
}
