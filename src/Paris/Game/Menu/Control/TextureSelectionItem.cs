/*
 * A menu item drawn as one of three textures loaded in the constructor, chosen on each render from
 * its disabled and selected state. One constructor takes localisation string IDs, which are turned
 * into content paths through LocManager; the other takes the paths directly. A state with no
 * texture is simply not drawn. The selection zone always uses the unselected texture's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.System.Localisation;
using System.Text;

namespace Paris.Game.Menu.Control
{
    public class TextureSelectionItem : SelectionItem
    {
        public TextureSelectionItem(int i_iPathSelected, int i_iPathUnselected, int i_iPathDisabled)
        {
            // An ID of -1 means no texture for that state, and the field stays null.
            if (i_iPathSelected != -1)
                m_selected = ContextManager.Singleton().LoadContent<Texture2D>(LocManager.Singleton.GetString(i_iPathSelected));
            if (i_iPathUnselected != -1)
                m_unselected = ContextManager.Singleton().LoadContent<Texture2D>(LocManager.Singleton.GetString(i_iPathUnselected));
            if (i_iPathDisabled != -1)
                m_disabled = ContextManager.Singleton().LoadContent<Texture2D>(LocManager.Singleton.GetString(i_iPathDisabled));
        }

        public TextureSelectionItem(string i_sPathSelected, string i_sPathUnselected, string i_sPathDisabled)
        {
            // An empty path plays the same role as -1 in the other constructor.
            if (i_sPathSelected != "")
                m_selected = ContextManager.Singleton().LoadContent<Texture2D>(i_sPathSelected);
            if (i_sPathUnselected != "")
                m_unselected = ContextManager.Singleton().LoadContent<Texture2D>(i_sPathUnselected);
            if (i_sPathDisabled != "")
                m_disabled = ContextManager.Singleton().LoadContent<Texture2D>(i_sPathDisabled);
        }

        public override void Render(Vector2 i_vPos, bool i_bSelected, bool i_bCentered)
        {
            base.Render(i_vPos, i_bSelected, i_bCentered);

            if (!Hidden)
            {
                Vector2 vDrawPos = i_vPos + Position2D;
                Renderer renderer = Renderer.Singleton;

                Texture2D chosenTexture = null;
                // Disabled takes priority over selected when choosing the texture.
                if (Disabled)
                {
                    chosenTexture = m_disabled;
                }
                else
                {
                    chosenTexture = i_bSelected ? m_selected : m_unselected;
                }

                if (chosenTexture != null)
                {
                    Vector2 vCenter = Vector2.Zero;
                    // When centred, the texture's centre becomes the draw origin, so a 64x32
                    // texture uses (32, 16) and is drawn centred on vDrawPos.
                    if (i_bCentered)
                    {
                        Rectangle r = chosenTexture.Bounds;
                        vCenter = new Vector2(r.Center.X, r.Center.Y);
                    }
                    renderer.DrawTexture(chosenTexture, Vector2.Zero, Vector2.Zero, vDrawPos, Vector2.Zero, 0, vCenter, SpriteEffects.None, Color.White, 1f);
                }
            }
        }

        public override Rectangle GetSelectionZone(Vector2 i_vPos, bool i_bCentered)
        {
            Rectangle retVal = Rectangle.Empty;
            // The zone is measured from the unselected texture whatever the state, and stays
            // Rectangle.Empty when that texture is absent. A centred 64x32 texture at (100, 50)
            // with no item offset gives (68, 34, 64, 32).
            if (m_unselected != null)
            {
                Vector2 vCenter = Vector2.Zero;
                if (i_bCentered)
                {
                    Rectangle r = m_unselected.Bounds;
                    vCenter = new Vector2(r.Center.X, r.Center.Y);
                }
                retVal = new Rectangle((int)(i_vPos.X + Position2D.X - vCenter.X), (int)(i_vPos.Y + Position2D.Y - vCenter.Y), m_unselected.Width, m_unselected.Height);
            }
            return retVal;
        }

        Texture2D m_selected;
        Texture2D m_unselected;
        Texture2D m_disabled;
    }
}
