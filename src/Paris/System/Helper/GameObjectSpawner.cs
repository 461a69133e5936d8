/*
 * Creates a game object from a named template and adds it to the active scene's game-object layer.
 * It then sets the object's position and calls Init, Reset and Load in that order before returning
 * it.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;

namespace Paris.System.Helper
{
    public static class GameObjectSpawner
    {
        public static GameObject2d Spawn(string i_sTemplateName, Vector3 i_vPosition)
        {
            GameObjectLayer.GameObjectData go = new GameObjectLayer.GameObjectData(i_sTemplateName, false);
            Scene2d.Active.Playfield.GOLayer.AddGameObject(go.m_gameObject);
            go.m_gameObject.Position = i_vPosition;
            go.m_gameObject.Init();
            go.m_gameObject.Reset();
            go.m_gameObject.Load();

            return go.m_gameObject;
        }
    }
}
