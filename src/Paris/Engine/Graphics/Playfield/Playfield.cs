/*
 * Holds a level's ordered list of layers and forwards each lifecycle call (Init, Load, Tick,
 * PostTick, Uninit, Reset) to every layer in list order. Index 0 is treated as the collision tile
 * layer, which the constructor creates and CollisionLayer and Render rely on. InitLayers must run
 * before Render, since it finds or adds the game object layer that Render draws beneath and above
 * the rest. A content reader builds a Playfield and replaces its list with layers read from
 * content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Playfield
{
    public class Playfield
    {
        private GameObjectLayer m_gameObjectLayer = null;
        protected List<Layer> m_layerList = new List<Layer>();
        /// <summary>
        /// Assigning a new list discards the constructor's collision layer, so index 0 becomes
        /// whatever the assigned list holds first.
        /// </summary>
        public List<Layer> LayerList { get { return m_layerList; } set { m_layerList = value; } }

        public TileLayer CollisionLayer
        {
            get
            {
                // The cast throws if index 0 holds another layer type.
                return (TileLayer)m_layerList[0];
            }
        }

        public GameObjectLayer GOLayer
        {
            get { return m_gameObjectLayer; }
        }
        public Playfield()
        {
            TileLayer l_newLayer = new TileLayer();
            l_newLayer.TilesetFilename = "Editor\\collisionkit";
            l_newLayer.Description = "Collision";
            l_newLayer.TileSize = 32;
            m_layerList.Add(l_newLayer);
        }

        public TileLayer GetTileLayer(int i_iLayerID)
        {
            // Returns null both for an index past the end and for a layer of another kind.
            if (i_iLayerID < m_layerList.Count &&
                m_layerList[i_iLayerID] is TileLayer)
                return (TileLayer)m_layerList[i_iLayerID];
            return null;
        }

        public virtual void Init()
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.Init();
            }
        }

        public virtual void InitLayers()
        {
            // Get the game objects
            foreach (Layer l_layer in this.LayerList)
            {
                // If several game object layers exist, the last one in the list is used.
                if (l_layer is GameObjectLayer) m_gameObjectLayer = (GameObjectLayer)l_layer;
            }

            // No game objects so lets make one
            if (m_gameObjectLayer == null)
            {
                m_gameObjectLayer = new GameObjectLayer();
                m_gameObjectLayer.Description = "Game Object Layer";
                // Added at the end of the list, so the middle loop of Render draws it as well.
                m_layerList.Add(m_gameObjectLayer);
            }
        }

        public virtual void Load()
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.Load();
            }
        }

        public virtual void Tick(GameTime gameTime)
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.Tick(gameTime);
            }
        }

        public virtual void PostTick()
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.PostTick();
            }
        }

        public virtual void Uninit()
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.Uninit();
            }
        }

        public virtual void Reset()
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.Reset();
            }
        }

        public virtual void Render()
        {
            Render(-1);
        }

        public virtual void Render(int i_currentLayer)
        {
         
            // Order is the game object layer's under pass, then layers from index 1 upward, then
            // collision layer 0, then the over pass.
            GOLayer.Render(PrioritySettings.Priority.UnderPlayfield);
            if (m_layerList.Count > 1)
            {
                for (int i = 1; i < m_layerList.Count; i++)
                {

                    // -1 draws every layer at full colour; any other value keeps that index solid
                    // and fades the rest to alpha 70 of 255, e.g. 2 highlights layer 2.
                    if (i == i_currentLayer || i_currentLayer == -1)
                    { // Draw the layer with the original colours
                        m_layerList[i].Render();
                    }
                    else
                    { // Draw the layer with a faded look
                        Color l_layerColour = Color.White;
                        l_layerColour.A = 70;
                        m_layerList[i].Render(l_layerColour);
                    }
                }
            }        
            // The collision layer is drawn after the others whatever i_currentLayer is, so it is
            // never faded.
            m_layerList[0].Render();
            GOLayer.Render(PrioritySettings.Priority.OverPlayfield);
            
        }

        public void RenderDebug()
        {
            foreach (Layer l_layer in this.LayerList)
            {
                l_layer.RenderDebug();
            }
        }

        public void RenderEditor()
        {
            for (int i = 0; i < m_layerList.Count; i++)
            {
                m_layerList[i].RenderEditor();
            }
        }

        public void DeleteLayer(int layerId)
        {
            // Assert.Throw has an empty body, so an out-of-range index reaches RemoveAt, and
            // removing index 0 makes the next layer the CollisionLayer.
            global::Paris.System.Utilities.Assert.Throw(layerId < m_layerList.Count, "Trying to delete invalid layer");
            m_layerList.RemoveAt(layerId);
        }
    }

    public class PlayfieldReader : ContentTypeReader<Playfield>
    {
        protected override Playfield Read(ContentReader input, Playfield existingInstance)
        {
            // The new Playfield's own collision layer is dropped when the list is replaced;
            // existingInstance is not used.
            Playfield playfield = new Playfield();
            playfield.LayerList = input.ReadObject<List<Layer>>();
            return playfield;
        }
    }
}
