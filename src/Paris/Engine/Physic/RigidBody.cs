/*
 * Moves a 2D body and keeps it out of solid tiles. The constructor and Destroy register and
 * unregister the body with the collision manager of the active scene. Each frame Tick stores the
 * position before the move, then advances the displacement. DoPlayfieldCollision casts rays from
 * the old box along that move against a tile layer, pushes the body back by the largest overlap on
 * each axis and stops its speed on those axes. Tick must run before DoPlayfieldCollision, which
 * measures the move from the stored position, and RenderDebug draws the rays left by the last
 * pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Playfield;

namespace Paris.Engine.Physic
{
  public class RigidBody
  {
    public delegate Boolean OnCollide(RigidBody i_contact);

    private GameObject2d m_owner = null;
    private Vector3Displacement m_vDisplacement = new Vector3Displacement();
    private Rectangle m_collisionRect = Rectangle.Empty;
    private CollisionMask m_collisionType;
    /// <summary>
    /// Int32.MaxValue sets every bit except the sign bit, so by default this body collides with
    /// every non-negative flag combination of CollisionMask.
    /// </summary>
    private CollisionMask m_collideWith = (CollisionMask)Int32.MaxValue;
    private Vector2 m_vCollisionCorner = Vector2.Zero;
    private Boolean m_bColliding = false;
    private Vector3 m_vPreviousPos = Vector3.Zero;
    private Boolean m_bEnabled = true;
    private Vector2 m_vPlayfieldCollision = Vector2.Zero;
    /// <summary>
    /// Like CollideWith, this defaults to every bit but the sign bit, so any tile flag stops the
    /// body unless narrowed.
    /// </summary>
    private PlayfieldMask m_playfieldMask = (PlayfieldMask)Int32.MaxValue;
    /// <summary>
    /// Holds the move from the previous to the current position, as measured by the last
    /// DoPlayfieldCollision, and RenderDebug reads it.
    /// </summary>
    private Vector3 m_vDispOffset = Vector3.Zero;

    /// <summary>
    /// Rebuilt by every DoPlayfieldCollision that sees movement and kept afterwards, so RenderDebug
    /// can draw the last set of rays.
    /// </summary>
    private List<TileLayer.RayCastInfo> m_raycastsStart =
      new List<TileLayer.RayCastInfo>();

    public RigidBody(GameObject2d i_owner, Rectangle i_collisionRect)
    {
      m_owner = i_owner;
      m_collisionRect = i_collisionRect;

      // The body joins whichever scene is active when it is built; Destroy later unregisters it
      // from whichever scene is active at that time.
      Scene.Scene2d.Active.CollisionManager.AddBody(this);
    }

    public Vector3 Position
    {
      get { return m_vDisplacement.Position; }
      // Setting both values makes the next collision pass see no movement, so a teleport casts no
      // rays through the tiles in between.
      set
      {
        m_vDisplacement.Position = value;
        m_vPreviousPos = value;
      }
    }

    public GameObject2d Owner { get { return m_owner; } }

    public Vector3Displacement Displacement
    {
      get { return m_vDisplacement; }
    }

    public Vector2 PlayfieldCollision
    {
      get { return m_vPlayfieldCollision; }
    }

    public CollisionMask CollideWith
    {
      get { return m_collideWith; }
      set { m_collideWith = value; }
    }

    public CollisionMask CollisionType
    {
      get { return m_collisionType; }
      set { m_collisionType = value; }
    }

    public Boolean Enabled
    {
      get { return m_bEnabled; }
      set { m_bEnabled = value; }
    }

    public Rectangle CollisionRect
    {
      get { return m_collisionRect; }
      set { m_collisionRect = value; }
    }

    public PlayfieldMask CollideWithTiles
    {
      get { return m_playfieldMask; }
      set { m_playfieldMask = value; }
    }

    public virtual void Tick(GameTime i_gameTime)
    {
      // This is stored before the move, even when the body is disabled, so DoPlayfieldCollision
      // can measure this frame's movement.
      m_vPreviousPos = m_vDisplacement.Position;
      m_bColliding = false;

      if (Enabled)
      {
        m_vDisplacement.Tick(i_gameTime);
      }
    }

    public virtual void Destroy()
    {
      Scene.Scene2d.Active.CollisionManager.RemoveBody(this);
    }

    /// <summary>
    /// Adds rays along one box edge, spaced one TileScale apart, so thin tiles between the corners
    /// are not missed. The step size works out to TileScale: an edge 40 long with TileScale 16 gets
    /// rays at offsets 16 and 32, and 48 stops the loop. The start point is skipped and the end
    /// point fails the strict test, so corners are not added twice. An edge no longer than
    /// TileScale adds nothing. Vertical edges have zero X length, so they fall through to the Y
    /// branch.
    /// </summary>
    private void CreateStartRaycastPoints(
      TileLayer i_tileLayer,
      List<TileLayer.RayCastInfo> i_raycastsInfo,
      Vector2 i_vStart,
      Vector2 i_vEnd,
      Vector2 i_vDir,
      TileLayer.DirectionTests i_collideTest
      )
    {
      Vector2 vLength = i_vEnd - i_vStart;
      if (vLength.X > i_tileLayer.TileScale)
      {
        Single fNumSteps = vLength.X / i_tileLayer.TileScale;
        Single fStepSize = vLength.X / fNumSteps;
        i_vStart += new Vector2(fStepSize, 0);
        while (i_vStart.X < i_vEnd.X)
        {
          i_raycastsInfo.Add(new TileLayer.RayCastInfo(
            i_vStart, i_vStart + i_vDir, i_collideTest, CollideWithTiles));
          i_vStart += new Vector2(fStepSize, 0);
        }
      }

      else if (vLength.Y > i_tileLayer.TileScale)
      {
        Single fNumSteps = vLength.Y / i_tileLayer.TileScale;
        Single fStepSize = vLength.Y / fNumSteps;
        i_vStart += new Vector2(0, fStepSize);
        while (i_vStart.Y < i_vEnd.Y)
        {
          i_raycastsInfo.Add(new TileLayer.RayCastInfo(
            i_vStart, i_vStart + i_vDir, i_collideTest, CollideWithTiles));
          i_vStart += new Vector2(0, fStepSize);
        }
      }
    }

    public virtual void DoPlayfieldCollision(TileLayer i_tileLayer)
    {
      // The rays run from where the box was before this frame's move to where it is now: the
      // box at the previous position's whole pixels, each ray then moved by its fraction.
      Rectangle rBoundingBox = CollisionRect;
      // Only the whole-pixel part goes into the box here; the fractional part is added to every
      // ray in the loop below.
      rBoundingBox.Offset((Int32)m_vPreviousPos.X, (Int32)m_vPreviousPos.Y);
      Vector2 vFraction = new Vector2(m_vPreviousPos.X - (Int32)m_vPreviousPos.X, m_vPreviousPos.Y - (Int32)m_vPreviousPos.Y);
      // Length() includes Z, so a move along Z alone still builds rays, all with zero length in X
      // and Y.
      m_vDispOffset = Displacement.Position - m_vPreviousPos;
      m_vPlayfieldCollision = Vector2.Zero;
      m_raycastsStart.Clear();

      if (m_vDispOffset.Length() > 0)
      {
        Vector2 vPosOffset = new Vector2(m_vDispOffset.X, m_vDispOffset.Y);

        // Generate new raycasts for all four corners
        Vector2 vRayStart = new Vector2(rBoundingBox.X, rBoundingBox.Y);
        // Each corner ray tests two sides, while the edge rays below test only the side they lie
        // on.
        m_raycastsStart.Add(new TileLayer.RayCastInfo(
          vRayStart,
          vRayStart + vPosOffset,
          TileLayer.DirectionTests.Left | TileLayer.DirectionTests.Top,
          CollideWithTiles));

        vRayStart = new Vector2(
          rBoundingBox.X + rBoundingBox.Width, rBoundingBox.Y);
        m_raycastsStart.Add(new TileLayer.RayCastInfo(
          vRayStart,
          vRayStart + vPosOffset,
          TileLayer.DirectionTests.Right | TileLayer.DirectionTests.Top,
          CollideWithTiles));

        vRayStart = new Vector2(
          rBoundingBox.X, rBoundingBox.Y + rBoundingBox.Height);
        m_raycastsStart.Add(new TileLayer.RayCastInfo(
          vRayStart,
          vRayStart + vPosOffset,
          TileLayer.DirectionTests.Left | TileLayer.DirectionTests.Bottom,
          CollideWithTiles));

        vRayStart = new Vector2(
          rBoundingBox.X + rBoundingBox.Width,
          rBoundingBox.Y + rBoundingBox.Height);
        m_raycastsStart.Add(new TileLayer.RayCastInfo(
          vRayStart,
          vRayStart + vPosOffset,
          TileLayer.DirectionTests.Right | TileLayer.DirectionTests.Bottom,
          CollideWithTiles));

        // Generate new raycasts for eall four sides
        CreateStartRaycastPoints(
          i_tileLayer,
          m_raycastsStart,
          new Vector2(rBoundingBox.X, rBoundingBox.Y),
          new Vector2(rBoundingBox.X + rBoundingBox.Width, rBoundingBox.Y),
          vPosOffset,
          TileLayer.DirectionTests.Top);

        CreateStartRaycastPoints(
          i_tileLayer,
          m_raycastsStart,
          new Vector2(rBoundingBox.X + rBoundingBox.Width, rBoundingBox.Y),
          new Vector2(
            rBoundingBox.X + rBoundingBox.Width,
            rBoundingBox.Y + rBoundingBox.Height),
          vPosOffset,
          TileLayer.DirectionTests.Right);

        CreateStartRaycastPoints(
          i_tileLayer,
          m_raycastsStart,
          new Vector2(rBoundingBox.X, rBoundingBox.Y + rBoundingBox.Height),
          new Vector2(
            rBoundingBox.X + rBoundingBox.Width,
            rBoundingBox.Y + rBoundingBox.Height),
          vPosOffset,
          TileLayer.DirectionTests.Bottom);

        CreateStartRaycastPoints(
          i_tileLayer,
          m_raycastsStart,
          new Vector2(rBoundingBox.X, rBoundingBox.Y),
          new Vector2(rBoundingBox.X, rBoundingBox.Y + rBoundingBox.Height),
          vPosOffset,
          TileLayer.DirectionTests.Left);

        // Each entry is read, shifted by the fraction and stored back, so rays start at the exact
        // previous position.
        for (Int32 i = 0; i < m_raycastsStart.Count; i++)
        {
          TileLayer.RayCastInfo ray = m_raycastsStart[i];
          ray.m_vStart += vFraction;
          ray.m_vEnd += vFraction;
          m_raycastsStart[i] = ray;
        }

        // Do raycasts
        Boolean bCollided = false;
        Vector2 vNewCollidePoint = Vector2.Zero;
        Vector2 vTotalOffset = Vector2.Zero;

        foreach (TileLayer.RayCastInfo rayCastInfo in m_raycastsStart)
        {
          // Start plus the offset equals the ray's end, which is where this point of the box now
          // sits.
          Vector2 vStart = rayCastInfo.m_vStart + vPosOffset;
          if (i_tileLayer.RayCast(rayCastInfo, out vNewCollidePoint))
          {
            // This is how far the point moved past the hit. For example, a ray ending at (100,50)
            // that hits at (96,50) gives (4,0).
            Vector2 vDistance = vStart - vNewCollidePoint;
            // The first hit sets both axes, and later hits replace an axis only if their overlap
            // on it is larger in magnitude. The largest push-back per axis therefore wins, and the
            // box clears every ray.
            if (bCollided == false ||
              Math.Abs(vTotalOffset.X) < Math.Abs(vDistance.X))
            {
              vTotalOffset.X = vDistance.X;
              bCollided = true;
            }

            if (bCollided == false ||
              Math.Abs(vTotalOffset.Y) < Math.Abs(vDistance.Y))
            {
              vTotalOffset.Y = vDistance.Y;
              bCollided = true;
            }
          }
        }

        if (bCollided)
        {
          // Speed is zeroed only on the axes that were pushed back, so the body can slide along a
          // wall or floor.
          if (vTotalOffset.X != 0)
          {
            Displacement.Speed = new Vector3(
              0, Displacement.Speed.Y, Displacement.Speed.Z);
          }
          if (vTotalOffset.Y != 0)
          {
            Displacement.Speed = new Vector3(
              Displacement.Speed.X, 0, Displacement.Speed.Z);
          }

          // PlayfieldCollision exposes the push-back, and it stays zero when nothing was hit.
          m_vPlayfieldCollision = vTotalOffset;
          Displacement.Position -= new Vector3(
            vTotalOffset.X, vTotalOffset.Y, 0);
        }
      }
    }

    /// <summary>
    /// The position is truncated to whole pixels, the same way DoPlayfieldCollision builds its box.
    /// </summary>
    public virtual Rectangle GetCollisionAtWorldPos()
    {
      Rectangle rCollideBox = CollisionRect;
      rCollideBox.X += (Int32)Position.X;
      rCollideBox.Y += (Int32)Position.Y;

      return rCollideBox;
    }

    public virtual void RenderDebug()
    {
      Graphics.Renderer renderer = Graphics.Renderer.Singleton;

      Vector2 vCamPos = Scene.Scene2d.Active.GameCamera.Position2D;

      Rectangle rCollideRect = GetCollisionAtWorldPos();
      // This moves the rectangle from world space into screen space for the renderer.
      rCollideRect.X -= (Int32)vCamPos.X;
      rCollideRect.Y -= (Int32)vCamPos.Y;

      renderer.DrawRectangle(
        rCollideRect,
        m_bColliding == true ? Color.Red : Color.Gray);

      // Moves under 0.1 draw no rays. The rays come from the last collision pass, in world space,
      // hence the camera subtraction.
      if (m_vDispOffset.Length() > 0.1f)
      {
        Vector2 vPosOffset = new Vector2(m_vDispOffset.X, m_vDispOffset.Y);
        for (Int32 i = 0; i < m_raycastsStart.Count; i++)
        {
          renderer.DrawLine(
            m_raycastsStart[i].m_vStart - vCamPos, m_raycastsStart[i].m_vEnd - vCamPos, Color.White);
        }
      }

      if (m_bColliding)
      {
        renderer.DrawText(
          new Vector2(m_vCollisionCorner.X, m_vCollisionCorner.Y),
          m_vCollisionCorner.ToString());
      }
    }
  }
}
