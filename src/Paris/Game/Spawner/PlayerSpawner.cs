/*
 * A scene object that picks a player index when it is initialised and calls Spawn every time it is
 * reset.
 */
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Game.Controller;
using Microsoft.Xna.Framework;
using Paris.Engine.Scene;

namespace Paris.Game.Spawner
{
    public class PlayerSpawner : GameObject2d
    {
        #region Constructors
        public PlayerSpawner()
            : base()
        { }
        #endregion

        #region Methods
        public override void Init()
        {
        	base.Init();
            GameInfo gs = GameInfo.Singleton;
            // The loop runs only while no index has been chosen, so it takes index 0 when at least
            // one player exists. With no players m_iPlayerID stays int.MaxValue.
            for (int i = 0; i < gs.Players.Count && m_iPlayerID == int.MaxValue; i++)
            {
                m_iPlayerID = i;
            }
        }

        public override void Load()
        {
            base.Load();
        }

		public override void Reset() 
		{
            base.Reset();
            Spawn();
		}

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);
        }

        public override void Render()
        {
            base.Render();
        }

        private void Spawn()
        {
        }
        #endregion

        #region Fields
        /// <summary>
        /// int.MaxValue marks that no player index has been chosen yet.
        /// </summary>
        int m_iPlayerID = int.MaxValue;
        #endregion
    }
}
