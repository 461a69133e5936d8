/*
 * Holds a grid of Tile objects indexed [column][row], loads its tileset texture through the
 * context manager, and draws only the tiles that fall inside the camera view. It also copies,
 * pastes and removes blocks of tiles, and ray casts segments against colliding tiles. Tile id 0
 * means an empty cell; ids start at 1 and map row by row to tileset rectangles through
 * GetTileRect. Positions become tile indices through ConvertCoordToTile, which is shared by
 * GetTileAtPosition, SetTiles, RemoveTile and the collision tests. Setting TilesetFilename loads
 * the texture, and when the tileset's pixel width changes it renumbers every tile id so each one
 * still points at the same source cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Paris.Engine.Context;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using System.ComponentModel;

namespace Paris.Engine.Graphics.Playfield
{
    public class TileLayer : Layer
    {
        /// <summary>
        /// Bundles a segment with its two masks: m_tileMask is handed to Tile.CollidingWithTile,
        /// and m_testMask chooses which tile sides TestTile may report a hit on.
        /// </summary>
        public struct RayCastInfo
        {
            public Vector2 m_vStart;
            public Vector2 m_vEnd;
            public PlayfieldMask m_tileMask;
            public DirectionTests m_testMask;

            /// <summary>
            /// The test mask comes before the tile mask here, which is the reverse of the field
            /// order.
            /// </summary>
            public RayCastInfo(Vector2 i_vStart, Vector2 i_vEnd, DirectionTests i_testMask, PlayfieldMask i_tileMask)
            {
                m_vStart = i_vStart;
                m_vEnd = i_vEnd;
                m_tileMask = i_tileMask;
                m_testMask = i_testMask;
            }
        }

        public class TileLayerReader : ContentTypeReader<TileLayer>
        {
            /// <summary>
            /// The read order must match the order the content was written in: base Layer data,
            /// tileset width, tile size, scale, map, then filename.
            /// </summary>
            protected override TileLayer Read(ContentReader input, TileLayer existingInstance)
            {
                TileLayer layer = existingInstance;
                if (layer == null)
                {
                    layer = new TileLayer();
                }
                // Fills the inherited Layer fields of this same instance before the tile-specific
                // values are read.
                input.ReadRawObject<Layer>(layer);
                layer.TilesetWidth = input.ReadInt32();
                layer.TileSize = input.ReadInt32();
                layer.TileScale = input.ReadInt32();
                layer.TileMap = input.ReadObject<List<List<Tile>>>();
                // The filename is read last because its setter loads the texture and compares its
                // width with the TilesetWidth read above, renumbering the already-loaded TileMap
                // if the two differ.
                layer.TilesetFilename = input.ReadString();
                return layer;
            }
        }

        /// <summary>
        /// Starts with a 1x1 map holding one empty tile, so Width and Height, which index
        /// m_tileMap[0], have something to read.
        /// </summary>
        public TileLayer()
        {
            m_tileMap.Add(new List<Tile>());
            m_tileMap[0].Add(new Tile(0));
        }

        /// <summary>
        /// Copies the reference layer's dimensions, tile size, scale and filename, but every cell
        /// gets a new empty tile (id 0) rather than the reference tiles.
        /// </summary>
        public TileLayer(TileLayer i_referenceLayer)
        {
            for (int x = 0; x < i_referenceLayer.TileMap.Count; x++)
            {
                m_tileMap.Add(new List<Tile>());
                for (int y = 0; y < i_referenceLayer.TileMap[x].Count; y++)
                {
                    m_tileMap[x].Add(new Tile(0));
                }
            }

            m_tileSize = i_referenceLayer.TileSize;
            m_tileScale = i_referenceLayer.TileScale;
            // Goes through the property so the texture is loaded; m_tilesetWidth is still 0 at
            // this point, so no renumbering runs.
            this.TilesetFilename = i_referenceLayer.TilesetFilename;
        }

        [DescriptionAttribute("Filename of tileset texture")]
        [CategoryAttribute("Tile Options")]
        public string TilesetFilename
        {
            get
            {
                return m_tileSetFilename;
            }
            set
            {
                m_tileSetFilename = value;
                 ContextManager contextManager = ContextManager.Singleton();
                // If we have a context manager and a valid filename
                if (contextManager != null && value != "")
                {
                    // Slot 0 is replaced rather than appended to, so Tileset returns the new
                    // texture and any further textures in the list stay at their indices.
                    if (m_tileSet.Count > 0)
                    {
                        m_tileSet[0] = contextManager.LoadContent<Texture2D>(m_tileSetFilename);
                    }
                    else
                    {
                        m_tileSet.Add(contextManager.LoadContent<Texture2D>(m_tileSetFilename));
                    }

                    // Compare newly loaded texture with old width
                    int newWidth = m_tileSet[0].Width;
                    // A stored width of 0 means no earlier width is known, so nothing is
                    // renumbered and the stored width stays 0.
                    if (m_tilesetWidth != 0 && m_tilesetWidth != newWidth)
                    {
                        ReformatTileset(newWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Pixel size of one tile inside the tileset texture, used by GetTileRect,
        /// IsTileTransparent and ReformatTileset.
        /// </summary>
        [CategoryAttribute("Tile Options")]
        [DescriptionAttribute("Size of tiles in tile set")]
        public int TileSize
        {
            get
            {
                return m_tileSize;
            }
            set
            {
                m_tileSize = value;
            }
        }

        /// <summary>
        /// Size of one tile on screen; every conversion between positions and tile indices divides
        /// or multiplies by this value.
        /// </summary>
        [DescriptionAttribute("Size of tiles when drawn on screen")]
        [Category("Tile Options")]
        public int TileScale
        {
            get
            {
                return m_tileScale;
            }
            set
            {
                m_tileScale = value;
            }
        }

        /// <summary>
        /// Pixel width of the tileset that the stored tile ids were numbered against.
        /// </summary>
        [Browsable(false)]
        public int TilesetWidth
        {
            get
            {
                return m_tilesetWidth;
            }
            set
            {
                m_tilesetWidth = value;
            }
        }

        /// <summary>
        /// The outer list is columns (x) and each inner list is that column's rows (y).
        /// </summary>
        [Browsable(false)]
        public List<List<Tile>> TileMap
        {
            get { return m_tileMap; }
            set { m_tileMap = value; }
        }

        /// <summary>
        /// Indexes the list directly, so reading it before any texture has been loaded throws.
        /// </summary>
        [Browsable(false)]
        public Texture2D Tileset
        {
            get { return m_tileSet[0]; }
        }

        [Browsable(false)]
        public List<Texture2D> Tilesets
        {
            get { return m_tileSet; }
        }

        [Browsable(false)]
        public int Width
        {
            // Number of columns in the map.
            get { return m_tileMap.Count; }
        }

        [Browsable(false)]
        public int Height
        {
            // Row count is taken from the first column, which assumes at least one column exists
            // and that all columns have the same length.
            get { return m_tileMap[0].Count; }
        }

        [CategoryAttribute("Tile Options")]
        [DescriptionAttribute("Size of playfield in tiles")]
        public Vector2 Size
        {
            get
            {
                return new Vector2(Width, Height);
            }
            set
            {
                // Height is adjusted first, so the new Width loop below builds added columns at
                // the already-updated height.
                if (value.Y != Height)
                {
                    // Example: going from 10x5 to 12x8, each of the 10 columns gains 3 empty
                    // tiles, and then 2 new columns of 8 tiles are appended.
                    int deltaHeight = (int)value.Y - Height;
                    for (int x = 0; x < Width; x++)
                    {
                        if (deltaHeight < 0)
                        {
                            // Shrinking drops cells from the end of each column, starting at the
                            // new height.
                            m_tileMap[x].RemoveRange((int)value.Y, Math.Abs(deltaHeight));
                        }
                        else
                        {
                            for (int i = deltaHeight; i > 0; --i)
                            {
                                m_tileMap[x].Add(new Tile(0));
                            }
                        }
                    }
                }

                if (value.X != Width)
                {
                    int deltaWidth = (int)value.X - Width;
                    if (deltaWidth < 0)
                    {
                        // Shrinking drops whole columns from the right, starting at the new width.
                        m_tileMap.RemoveRange((int)value.X, Math.Abs(deltaWidth));
                    }
                    else
                    {
                        for (int i = deltaWidth; i > 0; --i)
                        {
                            m_tileMap.Add(new List<Tile>());
                            for (int y = 0; y < Height; ++y)
                            {
                                m_tileMap[m_tileMap.Count - 1].Add(new Tile(0));
                            }
                        }
                    }
                }
            }
        }

        public override void Init()
        {
            base.Init();

            // Load tileset
            ContextManager contextManager = ContextManager.Singleton();
            // Loads only when no texture is present, so a texture already loaded by the
            // TilesetFilename setter is not loaded a second time.
            if (m_tileSet.Count == 0 && contextManager != null && m_tileSetFilename.Length > 0)
            {
                m_tileSet.Add(contextManager.LoadContent<Texture2D>(m_tileSetFilename));
            }
        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        #region Tiles Management

        /// <summary>
        /// Ids number tiles row-major from 1, so each id is split into a column and a row using the
        /// old tiles-per-row, then rebuilt with the new count. Example with TileSize 32: an old
        /// width of 128 gives 4 per row and a new width of 256 gives 8 per row; id 6 becomes oldId
        /// 5, which is column 1, row 1, and the new id is 1 + 8*1 + 1 = 10. An empty id 0 gives -1
        /// % 4 = -1 and -1 / 4 = 0, so it stays 0.
        /// </summary>
        private void ReformatTileset(int i_newTilesetWidth)
        {
            if (this.Tileset != null)
            {
                int oldWidthTileCount = m_tilesetWidth / TileSize;
                int newWidthTileCount = i_newTilesetWidth / TileSize;

                // Reformat
                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        int oldId = TileMap[x][y].tileId - 1;
                        int oldI = oldId % oldWidthTileCount;
                        int oldJ = oldId / oldWidthTileCount;
                        // New tilemap
                        TileMap[x][y].tileId = oldI + newWidthTileCount * oldJ + 1;
                    }
                }

                // Update width to new width
                m_tilesetWidth = i_newTilesetWidth;
            }
        }

        public override void Render()
        {
            Render(Color.White);
        }

        /// <summary>
        /// Works out which tile columns and rows the camera can see and draws only those. Example:
        /// TileScale 32, camera X 100, screen width 640 gives startX = floor(3.125) = 3 and endX =
        /// 3 + 20 + 1 = 24. The extra 1 covers a tile that is only partly on screen.
        /// </summary>
        public override void Render(Color i_color)
        {
            base.Render(i_color);

            if (!Hidden)
            {
                // Restrict render to camera area
                Vector2 renderArea = Renderer.Singleton.ScreenSize;
                Vector3 camPos = global::Paris.Engine.Scene.Scene2d.Active.GameCamera.Position;
                int startX = (int)Math.Floor((double)(camPos.X / TileScale));
                int endX = startX + (int)Math.Ceiling(renderArea.X / TileScale) + 1;
                int startY = (int)Math.Floor((double)(camPos.Y / TileScale));
                int endY = startY + (int)Math.Ceiling(renderArea.Y / TileScale) + 1;

                // Only the end indices are clamped in RenderTiles; the start indices are used as
                // computed from the camera.
                RenderTiles(m_tileMap, Vector2.Zero, startX, endX, startY, endY, i_color);
            }
        }

        /// <summary>
        /// Draws the whole grid in white at pos; it reads tiles[0], so the grid needs at least one
        /// column.
        /// </summary>
        public void RenderTiles(List<List<Tile>> tiles, Vector2 pos)
        {
            if (null != tiles)
            {
                RenderTiles(tiles, pos, 0, tiles.Count, 0, tiles[0].Count, Color.White);
            }
        }

        /// <summary>
        /// Walks the grid column by column. pos advances one TileScale per row and per column, and
        /// vOffset adds start*TileScale, so tile (startX, startY) lands at i_vPos plus its own grid
        /// position. Each tile's textureID chooses which texture in m_tileSet it is drawn from.
        /// </summary>
        public void RenderTiles(List<List<Tile>> tiles, Vector2 i_vPos, int startX, int endX, int startY, int endY, Color color)
        {
            Vector2 pos = i_vPos;

            if (m_tileSet.Count > 0 && tiles != null)
            {
                Renderer renderer = Renderer.Singleton;
                Vector2 vOffset = new Vector2(startX, startY) * TileScale;
                Vector2 scale = new Vector2(TileScale, TileScale);

                // Fit within bounds
                endX = Math.Min(endX, tiles.Count);
                // The end indices are clamped to the grid size so a camera near the right or
                // bottom edge doesn't index past the map.
                endY = Math.Min(endY, tiles[0].Count);

                for (int x = startX; x < endX; x++)
                {
                    for (int y = startY; y < endY; y++)
                    {
                        int tileId = tiles[x][y].tileId;
                        // Empty cells are skipped, but pos still advances below, so the following
                        // tiles keep their positions.
                        if (tileId != 0)
                        {
                            Rectangle rect = GetTileRect(tileId);
                            renderer.DrawTexture(m_tileSet[tiles[x][y].textureID],
                                                 new Vector2(rect.X, rect.Y),
                                                 new Vector2(rect.Width, rect.Height),
                                                 pos + vOffset,
                                                 scale,
                                                 0,
                                                 Vector2.Zero,
                                                 tiles[x][y].effect,
                                                 color,
                                                 0);
                        }

                        pos.Y += m_tileScale;

                    }
                    pos.X += m_tileScale;
                    // Y resets to the starting row after each column because the loops run
                    // column-major.
                    pos.Y = i_vPos.Y;
                }
            }
        }

        /// <summary>
        /// Reads the tile's pixels from the first tileset texture. Any pixel with alpha above 0
        /// makes the tile non-transparent. With no tileset, the method reports true.
        /// </summary>
        public bool IsTileTransparent(int i_tileId)
        {
            if (this.Tileset != null)
            {
                Texture2D tileset = this.Tileset;
                int tileSize = TileSize;
                int tilePixelCount = tileSize * tileSize;
                Color[] pixels = new Color[tilePixelCount];
                Rectangle copyRect = GetTileRect(i_tileId);

                tileset.GetData<Color>(0, copyRect, pixels, 0, tilePixelCount);

                for (int i = 0; i < tilePixelCount; ++i)
                {
                    if (pixels[i].A > 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Example: TileSize 32 and a texture 256 wide gives 8 tiles per line, so id 10 becomes
        /// index 9, which is column 1, row 1, and the result is the rectangle (32, 32, 32, 32). Id
        /// 0 becomes -1 and returns Rectangle.Empty.
        /// </summary>
        public Rectangle GetTileRect(int i_tileId)
        {
            // Tile ID starts from 1
            --i_tileId;
            // We don't want a wrap around back to 0
            if (i_tileId >= 0 && this.Tileset != null)
            {
                int nTilesPerLine = m_tileSet[0].Width / m_tileSize;
                return new Rectangle((i_tileId % nTilesPerLine) * m_tileSize, (i_tileId / nTilesPerLine) * m_tileSize, m_tileSize, m_tileSize);
            }

            return Rectangle.Empty;
        }

        #endregion

        /// <summary>
        /// Pastes a block whose top-left lands on the tile under screenPos. Anything past the right
        /// or bottom edge is clipped. Source tiles with id 0 are skipped unless i_bForceEmptyTiles
        /// is set, so empty cells in a brush don't erase what lies underneath. Each cell stores the
        /// source tile's Clone() result.
        /// </summary>
        public void SetTiles(Vector2 screenPos, List<List<Tile>> tiles, bool i_bForceEmptyTiles)
        {
            Vector2 vIndices = ConvertCoordToTile(screenPos);

            // Set tiles that were selected
            Vector2 tileIndices = vIndices;
            for (int x = 0; x < tiles.Count && tileIndices.X < Width; ++x)
            {
                // The target row moves together with y in the loop header, and the bound check
                // stops the column once the bottom edge is reached.
                for (int y = 0; y < tiles[x].Count && tileIndices.Y < Height; ++y, ++tileIndices.Y)
                {
                    if (tiles[x][y].tileId != 0 || i_bForceEmptyTiles)
                    {
                        m_tileMap[(int)tileIndices.X][(int)tileIndices.Y] = (Tile)tiles[x][y].Clone();
                    }
                }
                ++tileIndices.X;
                // The row resets to the paste origin before the next source column.
                tileIndices.Y = vIndices.Y;
            }
        }

        #region Tile Selection

        /// <summary>
        /// Snaps each coordinate to a multiple of m_tileScale. Example with scale 32: x 70 gives 70
        /// - 6 = 64. A negative x such as -10 gives -10 - (-10) = 0, because C# % keeps the sign of
        /// the dividend.
        /// </summary>
        public Vector2 GetSelectionCorner(Rectangle i_selectionRect)
        {
            return new Vector2(i_selectionRect.X - (i_selectionRect.X % m_tileScale),
                               i_selectionRect.Y - (i_selectionRect.Y % m_tileScale));
        }

        /// <summary>
        /// Width and height are the difference between the floored tile indices of the two corners.
        /// Example with scale 32: the rectangle (10, 10, 20, 20) has both corners in tile 0, so the
        /// result has size 0.
        /// </summary>
        public Rectangle GetSelectionRect(Rectangle i_selectionRect)
        {
            Vector2 vTile = ConvertCoordToTile(new Vector2(i_selectionRect.X, i_selectionRect.Y));
            Vector2 vEndTile = ConvertCoordToTile(new Vector2(i_selectionRect.Right, i_selectionRect.Bottom));
            Vector2 vDelta = vEndTile - vTile;
            Rectangle tileRect = new Rectangle((int)vTile.X, (int)vTile.Y, (int)vDelta.X, (int)vDelta.Y);
            return tileRect;
        }

        /// <summary>
        /// The layer's bounds are taken from the origin (m_position is not added). The start is
        /// floored and clamped to the last index; the end is ceiled and clamped to the count, so
        /// partly covered tiles are included. Example with scale 32: selection (40, 0, 50, 32)
        /// gives columns 1 to 3, which is 2 columns, and rows 0 to 1, which is 1 row. The method
        /// returns null when the selection misses the layer or no tileset is loaded.
        /// </summary>
        public List<List<Tile>> GetTiles(Rectangle selectionRect, bool bDirectLink)
        {
            Rectangle thisRect = new Rectangle();
            thisRect.Width = Width * m_tileScale;
            thisRect.Height = Height * m_tileScale;

            Vector2 topLeftTile, bottomRightTile;

            if (thisRect.Intersects(selectionRect))
            {
                topLeftTile.X = (float)Math.Floor((float)selectionRect.X / m_tileScale);
                topLeftTile.X = MathHelper.Clamp(topLeftTile.X, 0, Width - 1);

                topLeftTile.Y = (float)Math.Floor((float)selectionRect.Y / m_tileScale);
                topLeftTile.Y = MathHelper.Clamp(topLeftTile.Y, 0, Height - 1);

                bottomRightTile.X = (float)Math.Ceiling((float)(selectionRect.X + selectionRect.Width) / m_tileScale);
                bottomRightTile.X = MathHelper.Clamp(bottomRightTile.X, 0, Width);

                bottomRightTile.Y = (float)Math.Ceiling((float)(selectionRect.Y + selectionRect.Height) / m_tileScale);
                bottomRightTile.Y = MathHelper.Clamp(bottomRightTile.Y, 0, Height);

                // Select tiles into new list
                List<List<Tile>> selectedTiles = new List<List<Tile>>();
                if (m_tileSet.Count > 0)
                {
                    for (int x = 0; x < bottomRightTile.X - topLeftTile.X; ++x)
                    {
                        selectedTiles.Add(new List<Tile>());
                        for (int y = 0; y < bottomRightTile.Y - topLeftTile.Y; ++y)
                        {
                            if (bDirectLink)
                            {
                                // Direct link returns the layer's own Tile instances, so changes
                                // to them change the layer.
                                selectedTiles[x].Add(m_tileMap[(int)topLeftTile.X + x][(int)topLeftTile.Y + y]);
                            }
                            else
                            {
                                // The copy carries only tileId and effect; the other fields, such
                                // as textureID, come from the Tile(int) constructor.
                                selectedTiles[x].Add(new Tile(m_tileMap[(int)topLeftTile.X + x][(int)topLeftTile.Y + y].tileId));
                                selectedTiles[x][y].effect = m_tileMap[(int)topLeftTile.X + x][(int)topLeftTile.Y + y].effect;
                            }
                        }
                    }

                    return selectedTiles;
                }
            }

            return null;
        }

        #endregion

        #region Collisions

        /// <summary>
        /// The flags name the direction of travel being tested. All sets every bit, so every side
        /// check passes.
        /// </summary>
        [Flags]
        public enum DirectionTests
        {
            All = int.MaxValue,
            Left = 1 << 0,
            Right = 1 << 1,
            Top = 1 << 2,
            Bottom = 1 << 3
        }

        /// <summary>
        /// Samples points one TileScale apart along the segment and returns the first sample that
        /// GetTileIntersection reports as a hit, then tests the true end last. Example with
        /// TileScale 32 and length 100: samples at 32 and 64, then the end at 100; 96 is never
        /// sampled. A segment no longer than TileScale tests only its end. On a miss, the out value
        /// is whatever the last test left in it.
        /// </summary>
        public bool RayCast(RayCastInfo i_ray, out Vector2 i_vIntersection)
        {
            Vector2 vDelta = i_ray.m_vEnd - i_ray.m_vStart;
            if (vDelta.Length() > TileScale)
            {
                Vector2 vDeltaUnit = vDelta;
                vDeltaUnit.Normalize();
                Vector2 vPartialDelta = vDeltaUnit * TileScale;
                Vector2 vPartialEnd = i_ray.m_vStart + vPartialDelta;
                vDelta -= vPartialDelta;

                while (vDelta.Length() > TileScale)
                {
                    if(GetTileIntersection(i_ray, vPartialEnd, out i_vIntersection))
                    {
                        return true;
                    }
                    vPartialEnd += vPartialDelta;
                    vDelta -= vPartialDelta;
                };
            }

            if (GetTileIntersection(i_ray, i_ray.m_vEnd, out i_vIntersection))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does anything only when the sample point is inside a colliding tile. The tile corner is
        /// found by removing the remainder of TileScale from each coordinate. The axis with the
        /// larger travel is tested first. Example: a travel of (40, 10) checks the vertical edges
        /// before the horizontal ones.
        /// </summary>
        public bool GetTileIntersection(RayCastInfo i_ray, Vector2 i_vEnd, out Vector2 i_intersection)
        {
            Tile tileAtEnd = GetTileAtPosition(i_vEnd);
            i_intersection = i_vEnd;
            if (tileAtEnd != null && tileAtEnd.CollidingWithTile(i_vEnd, i_ray.m_tileMask))
            {
                Vector2 vDepth = i_vEnd - i_ray.m_vStart;
                Vector2 vTileCorner = i_vEnd;
                vTileCorner.X -= vTileCorner.X % TileScale;
                vTileCorner.Y -= vTileCorner.Y % TileScale;
                if (Math.Abs(vDepth.X) > Math.Abs(vDepth.Y))
                {
                    if (TestTile(true, vTileCorner, i_ray, i_vEnd, out i_intersection))
                    {
                        return true;
                    }
                    if (TestTile(false, vTileCorner, i_ray, i_vEnd, out i_intersection))
                    {
                        return true;
                    }
                }
                else
                {
                    if (TestTile(false, vTileCorner, i_ray, i_vEnd, out i_intersection))
                    {
                        return true;
                    }
                    if (TestTile(true, vTileCorner, i_ray, i_vEnd, out i_intersection))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Takes tile indices rather than a position and returns null outside the grid; the row
        /// bound is checked only after X is known to be valid.
        /// </summary>
        private Tile GetTileAtCoordPos(Vector2 i_vPos)
        {
            if (i_vPos.X < 0 || i_vPos.X >= TileMap.Count || i_vPos.Y < 0 || i_vPos.Y >= TileMap[(int)i_vPos.X].Count)
            {
                return null;
            }

            return TileMap[(int)i_vPos.X][(int)i_vPos.Y];
        }

        /// <summary>
        /// i_bTestX selects the vertical edges; otherwise the horizontal ones are tested. Moving
        /// right tests the tile's left edge, moving left tests its right edge, moving down tests
        /// its top edge, and moving up tests its bottom edge. A zero component falls into the left
        /// or top branch. A side is skipped when the neighbouring tile checked next to it also
        /// collides, since then that edge lies between two solid tiles. On a hit, the point may
        /// keep the crossing on the tested axis and take vEnd's other coordinate.
        /// </summary>
        private bool TestTile(bool i_bTestX, Vector2 i_vTileCorner, RayCastInfo i_ray, Vector2 i_vEnd, out Vector2 i_intersection)
        {
            Vector2 vStart = i_ray.m_vStart, vEnd = i_vEnd;
            Vector2 vDepth = vEnd - vStart;
            Vector2 vTilePos = ConvertCoordToTile(vEnd);
            i_intersection = Vector2.Zero;

            if (i_bTestX)
            {
                if (vDepth.X > 0)
                {
                    if ((i_ray.m_testMask & DirectionTests.Right) != 0)
                    {
                        Vector2 vNeighbourRightTileCoord = vEnd + new Vector2(-TileScale, 0);
                        Tile tileRight = GetTileAtPosition(vNeighbourRightTileCoord);
                        bool bCollidingToTheRight = (tileRight != null && tileRight.CollidingWithTile(vNeighbourRightTileCoord, i_ray.m_tileMask));
                        if (!bCollidingToTheRight && ParisMath.Intersects(vStart, vEnd, i_vTileCorner, i_vTileCorner + new Vector2(0, TileScale), out i_intersection))
                        {
                            Vector2 vTileCoord = new Vector2(vEnd.X - TileScale, vEnd.Y);
                            Tile tile = GetTileAtPosition(vTileCoord);
                            if (tile != null && !tile.CollidingWithTile(vTileCoord, i_ray.m_tileMask))
                            {
                                i_intersection = new Vector2(i_intersection.X, vEnd.Y);
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    if ((i_ray.m_testMask & DirectionTests.Left) != 0)
                    {
                        // This neighbour is found by tile index (one column to the right) through
                        // GetTileAtCoordPos, while the other three branches offset the world
                        // position by TileScale.
                        Vector2 vNeighbourLeftTileCoord = vTilePos + new Vector2(1, 0);
                        Tile tileLeft = GetTileAtCoordPos(vNeighbourLeftTileCoord);
                        bool bCollidingToTheLeft = (tileLeft != null && tileLeft.CollidingWithTile(vNeighbourLeftTileCoord, i_ray.m_tileMask));
                        if (!bCollidingToTheLeft && ParisMath.Intersects(vStart, vEnd, i_vTileCorner + new Vector2(TileScale, 0), i_vTileCorner + new Vector2(TileScale, TileScale), out i_intersection))
                        {
                            Vector2 vTileCoord = new Vector2(i_intersection.X, vEnd.Y);
                            Tile tile = GetTileAtPosition(vTileCoord);
                            if (tile != null && !tile.CollidingWithTile(vTileCoord, i_ray.m_tileMask))
                            {
                                i_intersection = new Vector2(i_intersection.X, vEnd.Y);
                            }
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (vDepth.Y > 0)
                {
                    if ((i_ray.m_testMask & DirectionTests.Bottom) != 0)
                    {
                        Vector2 vNeighbourBottomTileCoord = vEnd + new Vector2(0, -TileScale);
                        Tile tileBottom = GetTileAtPosition(vNeighbourBottomTileCoord);
                        bool bCollidingToTheBottom = (tileBottom != null && tileBottom.CollidingWithTile(vNeighbourBottomTileCoord, i_ray.m_tileMask));
                        if (!bCollidingToTheBottom && ParisMath.Intersects(vStart, vEnd, i_vTileCorner, i_vTileCorner + new Vector2(TileScale, 0), out i_intersection))
                        {
                            Vector2 vTileCoord = new Vector2(vEnd.X, vEnd.Y - TileScale);
                            Tile tile = GetTileAtPosition(vTileCoord);
                            if (tile != null && !tile.CollidingWithTile(vTileCoord, i_ray.m_tileMask))
                            {
                                i_intersection = new Vector2(vEnd.X, i_intersection.Y);
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    if ((i_ray.m_testMask & DirectionTests.Top) != 0)
                    {
                        Vector2 vNeighbourTopTileCoord = vEnd + new Vector2(0, TileScale);
                        Tile tileTop = GetTileAtPosition(vNeighbourTopTileCoord);
                        bool bCollidingToTheTop = (tileTop != null && tileTop.CollidingWithTile(vNeighbourTopTileCoord, i_ray.m_tileMask));
                        if (!bCollidingToTheTop && ParisMath.Intersects(vStart, vEnd, i_vTileCorner + new Vector2(0, TileScale), i_vTileCorner + new Vector2(TileScale, TileScale), out i_intersection))
                        {
                            Vector2 vTileCoord = new Vector2(vEnd.X, vEnd.Y + TileScale);
                            Tile tile = GetTileAtPosition(vTileCoord);
                            if (tile != null && !tile.CollidingWithTile(vTileCoord, i_ray.m_tileMask))
                            {
                                i_intersection = new Vector2(vEnd.X, i_intersection.Y);
                            }
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region Input Management

        /// <summary>
        /// Clears the id rather than replacing the tile, so the tile's other fields stay. Negative
        /// positions are clamped to 0 by ConvertCoordToTile and so clear column or row 0; only the
        /// upper bounds are checked here.
        /// </summary>
        public void RemoveTile(Vector2 i_vScreenPos)
        {
            Vector2 vIndices = ConvertCoordToTile(i_vScreenPos);

            if (vIndices.X < Width && vIndices.Y < Height)
            {
                m_tileMap[(int)vIndices.X][(int)vIndices.Y].tileId = 0;
            }
        }

        /// <summary>
        /// Half-open bounds test against the layer's size in screen units, starting at the origin
        /// without m_position.
        /// </summary>
        public bool IsPositionInsideLayer(Vector2 i_vScreenPos)
        {
            return (i_vScreenPos.X >= 0
                && i_vScreenPos.Y >= 0
                && i_vScreenPos.Y < Height * TileScale
                && i_vScreenPos.X < Width * TileScale);
        }

        /// <summary>
        /// Passes each index to ParisMath.ClampValue with the bounds 0 and count minus 1.
        /// </summary>
        public Vector2 ClampTilePosition(Vector2 i_vTilePosition)
        {
            Vector2 vClampedPos = i_vTilePosition;
            vClampedPos.X = ParisMath.ClampValue(vClampedPos.X, 0, Width - 1);
            vClampedPos.Y = ParisMath.ClampValue(vClampedPos.Y, 0, Height - 1);
            return vClampedPos;
        }

        /// <summary>
        /// Returns null outside the layer; otherwise it returns the Tile instance stored in the
        /// map.
        /// </summary>
        public Tile GetTileAtPosition(Vector2 i_vScreenPos)
        {
            if (!IsPositionInsideLayer(i_vScreenPos))
            {
                return null;
            }

            Vector2 vIndices = ConvertCoordToTile(i_vScreenPos);

            return m_tileMap[(int)vIndices.X][(int)vIndices.Y];
        }

        /// <summary>
        /// Negative coordinates are raised to 0 before m_position is added, and there is no upper
        /// clamp, so callers check Width and Height themselves. Example with scale 32 and a zero
        /// offset: (70, -5) gives (2, 0).
        /// </summary>
        public Vector2 ConvertCoordToTile(Vector2 i_vScreenPos)
        {
            if (i_vScreenPos.X < 0)
            {
                i_vScreenPos.X = 0;
            }
            if (i_vScreenPos.Y < 0)
            {
                i_vScreenPos.Y = 0;
            }

            Vector2 vCoord = m_position + i_vScreenPos;

            Vector2 vIndices = new Vector2();
            vIndices.X = (float)Math.Floor(vCoord.X / TileScale);
            vIndices.Y = (float)Math.Floor(vCoord.Y / TileScale);

            return vIndices;
        }

        /// <summary>
        /// Returns the centre of a tile. Here m_position is added to the tile index, so it is
        /// multiplied by TileScale. Example with scale 32 and a zero offset: tile (2, 3) gives (80,
        /// 112). An odd scale loses half a pixel to integer division.
        /// </summary>
        public Vector2 ConvertTileToCoord(Vector2 i_vTilePos)
        {
            if (i_vTilePos.X < 0)
            {
                i_vTilePos.X = 0;
            }
            if (i_vTilePos.Y < 0)
            {
                i_vTilePos.Y = 0;
            }

            Vector2 vCoord = m_position + i_vTilePos;
            int iCenterOffset = TileScale;

            Vector2 vResult = new Vector2();
            vResult.X = vCoord.X * iCenterOffset + iCenterOffset / 2;
            vResult.Y = vCoord.Y * iCenterOffset + iCenterOffset / 2;

            return vResult;
        }

        #endregion
        
        /// <summary>
        /// 0 means no width is known yet, which the TilesetFilename setter treats as "don't
        /// renumber".
        /// </summary>
        private int m_tilesetWidth;
        protected int m_tileSize = 32;
        protected string m_tileSetFilename = "";
        /// <summary>
        /// Index 0 is what Tileset returns, and each tile's textureID indexes this list when
        /// drawing.
        /// </summary>
        protected List<Texture2D> m_tileSet = new List<Texture2D>();

        // Tiles information
        protected int m_tileScale = 32;
        /// <summary>
        /// Offset added by ConvertCoordToTile and ConvertTileToCoord.
        /// </summary>
        protected Vector2 m_position = Vector2.Zero;

        // Tiles data
        private List<List<Tile>> m_tileMap = new List<List<Tile>>();
    }
}
