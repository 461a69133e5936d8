using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Paris.Engine;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;

namespace Paris.Game.Spawner
{
    public class NPCSpawner : GameObject2d
    {
        // How many NPCs do we want to spawn at a time
        private const int NPCSPAWNER_MAX_NPCS = 50;

        // Our user generated list
        private List<GameObject2d> m_spawnNPCs = new List<GameObject2d>();
        
        public NPCSpawner()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Load()
        {
            base.Load();
        }

        public override void Reset()
        {
            base.Reset();

            // Clear our spawnables list
            m_spawnNPCs.Clear();
            // Re-spawn 
            SpawnNPCs();

        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);
        }

        public override void Render()
        {
            base.Render();
        }

        #region Private Functions
        private void SpawnNPCs()
        {
            Scene2d scene = Scene2d.Active;

            TileLayer tileLayer = scene.Playfield.CollisionLayer;
            Vector2 mapSize = tileLayer.Size * tileLayer.TileScale;

            Rectangle levelBounds = new Rectangle(0,0,(int)mapSize.X,(int)mapSize.Y);

            // Create a batch of NPCs
            for (int i = 0; i < NPCSPAWNER_MAX_NPCS; ++i)
            {
                // Create a NPC
                GameObjectLayer.GameObjectData data = new GameObjectLayer.GameObjectData("2d\\Actor2d\\NPC\\NPC1", false);

                // place it randomly in the level
                data.m_gameObject.Position2D = ParisMath.GetRandom(levelBounds);

                // add it to the users spawner list
                m_spawnNPCs.Add(data.m_gameObject);
                
                // Add to the game
                scene.Playfield.GOLayer.AddGameObject(data.m_gameObject);
            }

        }

        private void ReactivateNPC(GameObject2d i_npc)
        {

        }
        #endregion

    }
}
