/*
 * Keeps a list of rigid bodies and, each Tick, first advances every body, then checks each enabled
 * pair once. A pair is checked only when one body's CollisionType bits overlap the other's
 * CollideWith mask, and then only if their world rectangles overlap. When both hold, the
 * interested side's Owner is told through OnCollision. After its pairs, each enabled body that
 * asks for it is also collided against the collision layer of Scene2d.Active, so a scene with a
 * playfield must be active before Tick runs.
 */
using System.Collections.Generic;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Playfield;

using Paris.Engine.Scene;

namespace Paris.Engine.Physic
{
    public class CollisionManager
    {

        /// <summary>
        /// Registration order is also the tick and pair order; AddBody does no duplicate check, so
        /// a body added twice is ticked twice per frame.
        /// </summary>
        List<RigidBody> m_rigidBodies = new List<RigidBody>();

        public void Init()
        {
        }

        public void Uninit()
        {
        }

        /*  Coniditons for two collisions to be tested
	      * 
	      * A and B !=null
	      * A and B Are enabled
	      * A can collide with b based on mask and type	
	      * B can collide with A based on mask and type
	      * 
	      * Test on fine collision
	      *  A.OnCollision(B) or B.OnCollision(A); remainEnabled = true
	      */

        public void Tick(GameTime i_gameTime)
        {
            // Read once per Tick, so every playfield test in this frame uses the same layer.
            TileLayer l_collisionLayer = Scene2d.Active.Playfield.CollisionLayer;

            //update los rigidbodies
            for (int i = 0; i < m_rigidBodies.Count; i++)

            {
                // All bodies tick before any pair test, so every test sees this frame's positions
                // for both bodies.
                m_rigidBodies[i].Tick(i_gameTime);

            }



            // With j starting at i + 1, each unordered pair is visited once: 4 bodies give the 6
            // pairs (0,1) (0,2) (0,3) (1,2) (1,3) (2,3).
            for (int i = 0; i < m_rigidBodies.Count; i++)
            {
                // Only enabled bodies are paired as i and collided against the playfield; the
                // playfield step runs after all of i's pairs.
                if (m_rigidBodies[i].Enabled)
                {

                    //compruebo con todos los demas:

                    for (int j = i + 1; j < m_rigidBodies.Count; j++)
                    {
                        // Enabled is read again for each j, so a body, i or j, disabled by an
                        // OnCollision earlier in this Tick is skipped by later pairs.
                        if (m_rigidBodies[i].Enabled && m_rigidBodies[j].Enabled)
                        {
                            bool remainEnabled = false;
                            bool collisionPass = false;

                            // True when body i wants to hear about j. For example, if j's
                            // CollisionType has a bit that is also set in i's CollideWith, the AND
                            // is nonzero.
                            bool bi_test = (m_rigidBodies[j].CollisionType & m_rigidBodies[i].CollideWith) != 0;
                            // The mirror test, for body j hearing about i; the two can differ, so
                            // one side may be notified and not the other.
                            bool ib_test = (m_rigidBodies[i].CollisionType & m_rigidBodies[j].CollideWith) != 0;

                            if (bi_test || ib_test)
                            {
                                // The rough test uses XNA Rectangle.Intersects, which needs a real
                                // overlap: rectangles that only share an edge do not count.
                                bool rough_test;

                                //rough collision test
                                rough_test = m_rigidBodies[i].GetCollisionAtWorldPos().Intersects(m_rigidBodies[j].GetCollisionAtWorldPos());

                                //si hay colision lo gritamos al taurito , pero no solvemos esta colision si no es necesario o ya se ha solvido
                                if (rough_test)
                                {

                                    // An Owner of null counts as accepting the contact. When both
                                    // tests pass, both owners are called, i's first, and the value
                                    // kept is the one from j's owner.
                                    if (bi_test)
                                    {
                                        //entities on_collision function has return. is trus is met only tests should be done - satts this way because soms hooghly intersests function arent needed and collsion test is cheaper
                                        remainEnabled = (m_rigidBodies[i].Owner == null || m_rigidBodies[i].Owner.OnCollision(m_rigidBodies[j]));
                                    }

                                    if (ib_test)
                                    {
                                        remainEnabled = (m_rigidBodies[j].Owner == null || m_rigidBodies[j].Owner.OnCollision(m_rigidBodies[i]));
                                    }



                                }


                            }

                            //si la rough colision ha concluido - si sigue activado , ya que ambos pueden desactivarse responiendo a la colision asi que hay que comprobarlo!!! no sea que me ahorre un % de rendimiento y caiga en un bug

                            //si es autorizado (habitual - no active se usa para busar colisiones entre un rigidbody y el resto , pero no entre este y el siguiente ) , finaliza con la solucion de la colision fina
                            if (remainEnabled)
                            {
                                if (collisionPass)
                                {
                                    SolveCollision(m_rigidBodies[i], m_rigidBodies[j]);
                                }
                            }

                        }
                    }

                    //colision with playfield if needed
                    if (m_rigidBodies[i].Enabled && (m_rigidBodies[i].CollideWith & CollisionMask.PLAYFIELD) != 0)
                        m_rigidBodies[i].DoPlayfieldCollision(l_collisionLayer);





                }
            }


        }

        public void SolveCollision(RigidBody i_bodyA, RigidBody i_bodyB)
        {

        }


        /// <summary>
        /// The body takes part from the next Tick on, at the end of the list.
        /// </summary>
        public void AddBody(RigidBody i_rigidBody)
        {
            m_rigidBodies.Add(i_rigidBody);
        }

        /// <summary>
        /// List.Remove drops only the first occurrence and does nothing when the body is absent.
        /// </summary>
        public void RemoveBody(RigidBody i_rigidBody)
        {
            m_rigidBodies.Remove(i_rigidBody);
        }




        /// <summary>
        /// True when the two flag sets share any bit; for example, 0b0110 and 0b0010 give 0b0010,
        /// which is nonzero.
        /// </summary>
        public bool HasHitType(AnimatedObject2dData.HitBoxType i_collision, AnimatedObject2dData.HitBoxType i_test)
        {
            return ((i_collision & i_test) != 0);
        }

        /// <summary>
        /// Draws each body's debug view in list order.
        /// </summary>
        public void RenderDebug()
        {
            Vector2 viewPos = Scene2d.Active.GameCamera.Position2D;
            foreach (var rigidBody in m_rigidBodies)
            {
                rigidBody.RenderDebug();
            }
        }
    };
}
