/*
 * Scene camera that sets itself up as the active scene's camera, follows the average position of
 * the objects it is told to follow, and keeps its view inside the level. The view bounds account
 * for the scene's side offset and the HUD width. AddFollow makes the camera a child of each
 * followed object. UpdateLink recomputes the target through UpdatePos and assigns it to Position,
 * and the Position setter does the clamping. Tick also runs a shake that decays over time and is
 * exposed through ShakeOffset as a random offset.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using System;

namespace Paris.Engine.Scene
{
    public class GameCamera2d : GameObject2d
    {
        private List<GameObject2d> m_follow = new List<GameObject2d>();
        private GameObject2d m_mustFrameActor = null;

        private float m_fShakeTimer;
        private Vector2 m_vShake = Vector2.Zero;
        private Vector2 m_vShakeOffset = Vector2.Zero;
        private Vector2 m_vShakeOffsetPerTick = Vector2.Zero;

        /// <summary>
        /// Creating any instance replaces Scene2d.Active.GameCamera, so Scene2d.Active must already
        /// exist.
        /// </summary>
        public GameCamera2d()
        {
            Scene2d.Active.GameCamera = this;
        }

        public virtual Rectangle View
        {
            get
            {
                var pos = Position2D;
                var vScreenSize = Renderer.Singleton.ScreenSize;

                return new Rectangle((int)pos.X, 
                                     (int)pos.Y, 
                                     (int)vScreenSize.X, 
                                     (int)vScreenSize.Y);
            }
        }

        public override Vector3 Position
        {
            get
            {
                return base.Position;
            }

            // Every assignment is clamped to the scrollable range of the active playfield, so
            // callers can pass any target.
            set
            {
                var vPos = value;
                // Vector3.Zero is ignored, leaving the current position unchanged.
                if (vPos != Vector3.Zero)
                {
                    var vTrueScreenSize = Constants.GAME_SCREENSIZE;
                    // The visible width loses the scene offset on both sides, and below also the
                    // HUD width.
                    vTrueScreenSize.X -= (Scene2d.Active.Offset.X * 2);

                    var playfield = Scene2d.Active.Playfield.CollisionLayer;
                    var vFullLevelSize = playfield.Size * playfield.TileScale;
                    var vLevelSize = new Vector2();

                    // HUD
                    var hud = Scene2d.Active.HUD;
                    var iHUDShift = 0;
                    if (hud != null)
                    {
                        vTrueScreenSize.X -= hud.Width;

                        if (!hud.OnRightSide)
                        {
                            iHUDShift = hud.Width + (int)Scene2d.Active.Offset.X;
                        }
                    }

                    // Maximum scroll is level size minus visible size, floored at zero. For a
                    // level 2000 wide, screen width 1280, offset 40 and HUD 200, the visible width
                    // is 1000, so X ranges up to 1000.
                    vLevelSize.X = Math.Max(0, vFullLevelSize.X - vTrueScreenSize.X);
                    vLevelSize.Y = Math.Max(0, vFullLevelSize.Y - vTrueScreenSize.Y);

                    // With a HUD on the left, the minimum X goes negative by HUD width plus offset
                    // (-240 in the example above), so the level's left edge can sit just right of
                    // the HUD.
                    vPos.X = ParisMath.ClampValue(vPos.X, -iHUDShift, vLevelSize.X);
                    vPos.Y = ParisMath.ClampValue(vPos.Y, 0, vLevelSize.Y);
                
                    // The camera has no depth, so Z is always 0.
                    vPos.Z = 0;

                    base.Position = vPos;
                }
            }
        }

        /// <summary>
        /// Write-only; while set, UpdatePos keeps this actor's visibility zone on screen, and null
        /// turns that off.
        /// </summary>
        public GameObject2d MustFrameActor
        {
            set { m_mustFrameActor = value; }
        }

        public bool IsShaking
        {
            get { return (m_fShakeTimer > 0); }
        }

        public Vector2 ShakeOffset
        {
            get { return m_vShakeOffset; }
        }

        public override void Init()
        {
            // Position2D is reset before base initialisation runs.
            Position2D = Vector2.Zero;

            base.Init();
        }

        public override void Reset()
        {
            base.Reset();
            // Snaps the camera to its followed objects straight after the reset.
            UpdateLink();

            m_fShakeTimer = 0;
            m_vShake = Vector2.Zero;
            m_vShakeOffset = Vector2.Zero;
        }

        public override void Uninit()
        {
            // Walks backwards because RemoveFollow removes entries from m_follow during the loop.
            for (int i = m_follow.Count - 1; i >= 0; --i)
            {
                RemoveFollow(m_follow[i]);
            }

            base.Uninit();
         
        }

        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);
            UpdateCameraShake(i_gameTime);
        }

        /// <summary>
        /// The decay rate is set so the amplitude reaches zero exactly at the end. For amplitude
        /// (10,6) over 0.5 s it shrinks by (20,12) per second.
        /// </summary>
        public void ApplyCameraShake(Vector2 i_vInitialCameraShake, float i_fDuration)
        {
            m_fShakeTimer = i_fDuration;
            m_vShake = i_vInitialCameraShake;
            m_vShakeOffsetPerTick = m_vShake / i_fDuration;
            m_vShakeOffset = i_vInitialCameraShake;
        }

        private void UpdateCameraShake(GameTime i_gameTime)
        {
            if (m_fShakeTimer > 0)
            {
                m_fShakeTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;

                // While time remains, the amplitude shrinks and a new random offset is drawn
                // inside a rectangle centred on zero, with half-extents equal to the amplitude
                // truncated to integers. On the tick when the timer runs out, the last offset is
                // kept, and the else branch clears it on the following tick.
                if (m_fShakeTimer > 0)
                {
                    //Reduce shake power
                    m_vShake -= m_vShakeOffsetPerTick * (float)i_gameTime.ElapsedGameTime.TotalSeconds;

                    m_vShakeOffset = ParisMath.GetRandom(new Rectangle((int)(-m_vShake.X), (int)(-m_vShake.Y), (int)(m_vShake.X * 2), (int)(m_vShake.Y * 2)));

                    return;
                }
            }
            else
            {
                m_vShakeOffset = Vector2.Zero;
                m_fShakeTimer = 0;
            }
        }

        public override bool UpdateLink()
        {
            base.UpdateLink();

            // Recomputes position after the base link update, and reports the Dirty flag
            // afterwards.
            UpdatePos();

            return Dirty;
        }

        private void UpdatePos()
        {
            // Following is off in editor mode and when nothing is followed; in those cases the
            // position is left alone.
            if (!ContextManager.Singleton().EditorMode && m_follow.Count > 0)
            {
                Vector3 newPos = Vector3.Zero;

                int iValidFollow = 0;
                for (int i = 0; i < m_follow.Count; ++i)
                {
                    if (m_follow[i].Active)
                    {
                        newPos += m_follow[i].Position;
                        ++iValidFollow;
                    }
                }

                // Only active followed objects count toward the average; if none are active, the
                // camera does not move.
                if (iValidFollow > 0)
                {
                    newPos /= (float)iValidFollow;

                    var vOffset = (Constants.GAME_SCREENSIZE) * 0.5f;

                    // HUD
                    var hud = Scene2d.Active.HUD;
                    var iHUDWidth = 0;
                    if (hud != null)
                    {
                        iHUDWidth = hud.Width;
                    }

                    // Centres the average within the playable area. With screen width 1280, offset
                    // 40 and HUD 200, vOffset.X is 640 - (40 + 100) = 500, so an average X of 900
                    // puts the camera at 400.
                    vOffset.X -= (Scene2d.Active.Offset.X) + iHUDWidth * 0.50f;
                    newPos.X -= vOffset.X;
                    newPos.Y -= vOffset.Y;

                    if (m_mustFrameActor != null)
                    {
                        var vScreenSize = Constants.GAME_SCREENSIZE;
                        vScreenSize.X -= Scene2d.Active.Offset.X * 2;

                        var vVisibilityZone = m_mustFrameActor.GetVisibilityZone();

                        // Keeps the zone point between the camera edge and edge plus width, moving
                        // the camera only as far as needed. The width used here drops the side
                        // offsets but not the HUD, and Y uses the full screen height.
                        if (newPos.X > vVisibilityZone.X)
                        {
                            newPos.X = vVisibilityZone.X;
                        }
                        else if (newPos.X + vScreenSize.X < vVisibilityZone.X)
                        {
                            newPos.X = vVisibilityZone.X - vScreenSize.X;
                        }

                        if (newPos.Y > vVisibilityZone.Y)
                        {
                            newPos.Y = vVisibilityZone.Y;
                        }
                        else if (newPos.Y + vScreenSize.Y < vVisibilityZone.Y)
                        {
                            newPos.Y = vVisibilityZone.Y - vScreenSize.Y;
                        }
                    }

                    // Goes through the Position setter, which then clamps the result to the level.
                    Position = newPos;
                }
            }
        }

        /// <summary>
        /// The camera becomes a child of the followed object. Duplicates are not checked, so adding
        /// the same object twice counts it twice in the average.
        /// </summary>
        public void AddFollow(GameObject2d i_objectToFollow)
        {
            i_objectToFollow.Child.Add(this);
            m_follow.Add(i_objectToFollow);
        }

        public void RemoveFollow(GameObject2d i_objectToRemove)
        {
            // List.Remove drops only the first matching entry, so an object added twice needs two
            // removals.
            i_objectToRemove.Child.Remove(this);
            m_follow.Remove(i_objectToRemove);
        }

        public override string GetEditorTexture()
        {
            // Path of the asset the editor uses to show this object.
            return ("Editor\\Objects\\Camera");
        }
    }
}
