/*
 * Static math helpers for gameplay: a shared seeded random source, segment intersection, angle and
 * vector conversion, clamping, and rectangle mirroring, scaling and bit toggling. The random
 * methods need Randomize to be called first, since the shared generator starts unset. Angles use a
 * convention where zero points along +Y and positive angles turn toward +X, shared by
 * Vector2FromAngle and AngleFromVector2.
 */
using System;
using Microsoft.Xna.Framework;

namespace Paris
{
    public class ParisMath
    {
        /// <summary>
        /// Shared by every random helper; stays null until Randomize runs.
        /// </summary>
        static Random m_random;

        public static void Randomize(int i_iRandomSeed)
        {
            m_random = new Random(i_iRandomSeed);
        }

        public static int GetRandom(int i_iStart, int i_iEnd)
        {
            // Random.Next excludes its upper bound, so adding one makes i_iEnd reachable:
            // GetRandom(1, 6) returns 1 through 6.
            return m_random.Next(i_iStart, i_iEnd + 1);
        }

        /// <summary>
        /// Intersect two lines
        /// </summary>
        /// <param name="a1">Line A start</param>
        /// <param name="a2">Line A end</param>
        /// <param name="b1">Line B start</param>
        /// <param name="b2">Line B end</param>
        /// <param name="intersection">Out Intersection</param>
        public static Boolean Intersects(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
        {
            intersection = Vector2.Zero;
            Vector2 b = a2 - a1;
            Vector2 d = b2 - b1;
            // Cross product of the two direction vectors; zero when they are parallel or either
            // segment has zero length.
            float bDotDPerp = b.X * d.Y - b.Y * d.X;

            // if b dot d == 0, it means the lines are parallel so have infinite intersection points
            if (bDotDPerp == 0)
                return false;

            Vector2 c = b1 - a1;
            // t is the fraction along segment A where the lines cross. Example: A from (0,0) to
            // (2,0), B from (1,-1) to (1,1) gives cross 4, c (1,-1), t = 2/4 = 0.5, u = 2/4 = 0.5,
            // so the intersection is (1,0).
            float t = (c.X * d.Y - c.Y * d.X) / bDotDPerp;
            if (t < 0 || t > 1)
                return false;

            // u is the same fraction along segment B; 0 and 1 are accepted, so touching endpoints
            // count as crossing.
            float u = (c.X * b.Y - c.Y * b.X) / bDotDPerp;
            if (u < 0 || u > 1)
                return false;

            intersection = a1 + t * b;

            return true;
        }

        public static Vector2 GetRandom(Rectangle i_range)
        {
            // Both ends are inclusive and whole numbers, so a rect at X 10 width 5 yields X from
            // 10 to 15, right edge included.
            Vector2 l_returnValue = new Vector2()
            {
                X = GetRandom(i_range.X, i_range.X + i_range.Width),
                Y = GetRandom(i_range.Y, i_range.Y + i_range.Height)
            };
            return l_returnValue;
        }

        public static float DegreeToRadian(float i_degree)
        {
            return MathHelper.ToRadians(i_degree);
        }

        public static float RadianToDegree(float i_radian)
        {
            // Dividing by the radian size of one degree gives degrees, e.g. pi over pi/180 is 180.
            return i_radian / MathHelper.ToRadians(1.0f);
        }

        public static Vector2 Vector2FromAngle(float i_radian)
        {
            Vector2 l_returnVector = Vector2.Zero;
            // Sin on X and Cos on Y make angle 0 point along +Y and pi/2 along +X.
            l_returnVector.X = (float)Math.Sin(i_radian);
            l_returnVector.Y = (float)Math.Cos(i_radian);
            return l_returnVector;
        }

        public static float AngleFromVector2(Vector2 i_vector)
        {
            i_vector.Normalize();
            float l_returnValue = 0.0f;

            Vector2 l_normal = new Vector2(0.0f, 1.0f);
            float l_dot = Dot(i_vector, l_normal);
            // Acos gives 0 to pi and the sign of X picks the side, so (1,0) gives pi/2 and (-1,0)
            // gives -pi/2. Straight down is handled separately because its X is zero and
            // Math.Sign(0) would turn pi into 0.
            if (l_dot == -1.0f) l_returnValue = (float)Math.PI;
            else l_returnValue = (float)Math.Acos(l_dot) * Math.Sign(i_vector.X);

            return l_returnValue;
        }

        public static float Dot(Vector2 i_v1, Vector2 i_v2)
        {
            float l_returnValue = 0.0f;
            l_returnValue += i_v1.X * i_v2.X;
            l_returnValue += i_v1.Y * i_v2.Y;
            return l_returnValue;
        }

        public static int ClampValue(int value, int min, int max)
        {
            if (value < min)
                return min;
            else if (value > max)
                return max;
            else
                return value;
        }

        public static float ClampValue(float value, float min, float max)
        {
            if (value < min)
                return min;
            else if (value > max)
                return max;
            else
                return value;
        }

        public static Vector2 ClampValue(Vector2 value, Rectangle rect)
        {
            // The right and bottom edges are X+Width and Y+Height themselves, so a clamped point
            // may sit exactly on them.
            if (value.X < rect.X)
                value.X = rect.X;
            else if (value.X > rect.X + rect.Width)
                value.X = rect.X + rect.Width;

            if (value.Y < rect.Y)
                value.Y = rect.Y;
            else if (value.Y > rect.Y + rect.Height)
                value.Y = rect.Y + rect.Height;

            return value;
        }

        /// <summary>
        /// Reflects the rectangle across the vertical line at i_iPosX: X 10 width 20 with pivot 40
        /// gives distance -10 and new X 50, so 10 to 30 becomes 50 to 70.
        /// </summary>
        public static Rectangle MirrorRect(Rectangle i_rect, int i_iPosX)
        {
            // We get the distance between the left edge and the position of the pivot
            int l_iDistX = (i_rect.X + i_rect.Width) - i_iPosX;

            // Then we get the new position
            i_rect.X = i_iPosX - l_iDistX;

            return i_rect;
        }

        public static int FlipBit(int value, int bit)
        {
            // Counts as set only when every bit of the mask is present, so value 1 with mask 3
            // returns 3 rather than clearing.
            if ((value & bit) == bit)
            {
                // bit is non-zero.  Set it off:
                return (value & ~bit);
            }
            else
            {
                // bit is zero.  Set it on
                return (value | bit);
            }
        }

        public static Rectangle ScaleRect(Rectangle i_rect, float i_scale)
        {
            // Each field is truncated toward zero after scaling, e.g. width 15 at 0.5 becomes 7.
            i_rect.X = (int)(i_rect.X * i_scale);
            i_rect.Y = (int)(i_rect.Y * i_scale);
            i_rect.Width = (int)(i_rect.Width * i_scale);
            i_rect.Height = (int)(i_rect.Height * i_scale);
            return i_rect;
        }
    }
}
