/*
 * Base type for a playfield layer. It holds a description and a hidden flag, and every lifecycle,
 * tick and render hook is an empty virtual method for subclasses to fill in. The nested
 * LayerReader loads the two base fields from compiled content. It reads the description string
 * first and the hidden boolean second.
 */
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine.GameObject;

using Paris.Engine.System.Helper;
using Paris.System.Utilities;

namespace Paris.Engine.Graphics.Playfield
{
    public class Layer
    {
        #region Declaration

        string m_description = "";
        bool m_hidden = false;

        #endregion

        #region Property

        [Category("General")]
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [Category("General")]
        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }

        #endregion

        #region Public methods
        public Layer()
        {
            
        }

        public Layer(Layer i_referenceLayer)
        {

        }

        public virtual void Init()
        {
            
        }

        public virtual void Load()
        {
            
        }

        public virtual void Tick(GameTime gameTime)
        {
            
        }

        public virtual void PostTick()
        {
            
        }

        public virtual void Uninit()
        {
            
        }

        public virtual void Reset()
        {
            
        }
        
        public virtual void Render()
        {
            
        }

        public virtual void Render(Color i_color)
        {
            
        }

        public virtual void RenderDebug()
        {
        }

        public virtual void RenderEditor()
        {
            
        }

        #endregion

        public class LayerReader : ContentTypeReader<Layer>
        {
            protected override Layer Read(ContentReader input, Layer existingInstance)
            {
                // When no instance is passed in, the reader creates a TileLayer. Otherwise it
                // fills in the instance it was given.
                Layer layer = existingInstance;

                if (layer == null)
                {
                    layer = new TileLayer();
                }

                // The read order must match the order in the content stream: the description
                // string first, then the hidden boolean.
                layer.Description = input.ReadString();
                layer.Hidden = input.ReadBoolean();

                return layer;
            }
        }
    }
}
