using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZenvoDor
{
    /// <summary>
    /// Class for collision detection between:
    ///     Ball to cup 
    ///     Ball to Table
    /// </summary>
    class CollisionDetection
    {
        // Collision damping factor
        private const float velocityCollisionMultiplier = 0.87f;

        // List to store all the coordinates of all vertices in the cup model 
        List<Vector3> vertices;

        // List to store all triangles in the cup model
        List<TriangleVertexIndices> indicies;

        // Bounding spheres for ball and cup model
        private BoundingSphere sphereBall = new BoundingSphere();
        private BoundingSphere sphereCup = new BoundingSphere();

        // Plane equation of the beerpong table
        private Plane tablePlane;

        /// <summary>
        /// The constructor detects all triangles in the cups and coordinates of verticies
        /// Calculates the bounding spheres for the cup and ball
        /// </summary>
        /// <param name="ball">Model for ball</param>
        /// <param name="cup">Model for cup</param>
        public CollisionDetection(Model ball, Model cup)
        {
            // Only the first mesh's bounding sphere is used for both the ball and the cup.
            sphereBall = ball.Meshes[0].BoundingSphere;
            sphereCup = cup.Meshes[0].BoundingSphere;

            // Increase sphere radius around cups so the bounding sphere precheck does not miss collisions
            sphereCup.Radius = 1.2f * sphereCup.Radius;

            vertices = new List<Vector3>();
            indicies = new List<TriangleVertexIndices>();
            // Triangles stay in the cup's model space (identity transform); each cup is tested by
            // shifting the ball instead.
            VertexHelper.ExtractTrianglesFrom(cup, vertices, indicies, Matrix.Identity);

            // Calculate the table plane, 0.8m height.
            tablePlane = new Plane(Vector3.Up, -Trajectory.tableHeight);

        }

        /// <summary>
        ///  Step calculates by steps of length == input ballVelocity to check for collisions.
        /// </summary>
        /// <param name="ballPos">Position of ball</param>
        /// <param name="ballVelocity">Velocity of ball</param>
        /// <param name="cupsPos1">Coordinates of cups on table 1</param>
        /// <param name="cupsPos2">Cooridnates of cups on table 2</param>
        public void Step(Vector3 ballPos, Vector3 ballVelocity, List<Vector3> cupsPos1, List<Vector3> cupsPos2, out Vector3 newVelocity, out Vector3 stepDelta, out bool hitTable, out bool hitCup)
        {
            // ballVelocity is the displacement for one step; collision distances are used as
            // fractions of it, so a distance of 1 means contact exactly at the step's end.
            float length = ballVelocity.Length();
            float remainingLength = length;
            int collisions = 0;
            Vector3 delta = Vector3.Zero;
            hitTable = false;
            hitCup = false;

            // First precheck with bounding spheres to find cups the ball is going to hit
            List<Vector3> possibleCups = GetCollisionCups(ballPos, ballVelocity, cupsPos1, cupsPos2);

            // Vector normalized
            Vector3 direction = Vector3.Zero;
            // Calculated distance to nearest triangle or table, MaxValue if none is possible on current path
            float distance = float.MaxValue;

            // Each pass resolves one contact and continues with the leftover path; a zero velocity
            // gives a zero length and skips the loop.
            while (remainingLength > 0)
            {
                // Find colliders == triangles|planes in cups or table
                float distance1;
                Vector3 direction1;
                CalculateClosestTriangle(ballPos, ballVelocity, possibleCups, out distance1, out direction1);

                float tableDist;
                Vector3 tableDir;
                GetDistanceToTable(ballPos, ballVelocity, out tableDist, out tableDir);
                
                bool hitTableTmp = false;
                bool hitCupTmp = false;

                // On a tie, including both at float.MaxValue, the table wins; a MaxValue distance
                // is then rejected below.
                if (distance1 < tableDist)
                {
                    distance = distance1;
                    direction = direction1;
                    hitCupTmp = true;
                }
                else
                {
                    distance = tableDist;
                    direction = tableDir;
                    hitTableTmp = true;
                }

                // If step is going too in to collider re-calculate velocity and startpoint for next step until no more colliders anywhere
                if (distance <= 1.0f)
                {
                    remainingLength = remainingLength - (distance * ballVelocity.Length());
                    // Advances only 75% of the way to the contact so the ball stops short of the
                    // surface rather than on or past it.
                    delta += 0.75f * distance * ballVelocity;
                    ballPos = ballPos + 0.75f * distance * ballVelocity;
                    direction.Normalize();
                    // The remaining path, reflected and damped by 0.87, becomes the velocity for
                    // the next pass.
                    ballVelocity = remainingLength * velocityCollisionMultiplier * direction;
                    collisions++;
                    hitTable |= hitTableTmp;
                    hitCup |= hitCupTmp;
                }
                else
                {
                    remainingLength = -10.0f;
                }
            }

            // Total movement for this step: the partial moves before each contact plus the final
            // unobstructed velocity.
            stepDelta = delta + ballVelocity;

            // A ball at rest has no direction, and its new velocity stays zero.
            if (ballVelocity != Vector3.Zero)
                ballVelocity.Normalize();
            // Direction comes from the last pass, but speed restarts from the original length,
            // damped once per collision up to three: two collisions give 0.7569 times, three or
            // more 0.6585 times.
            newVelocity = (float)System.Math.Pow(velocityCollisionMultiplier, System.Math.Min(collisions, 3)) * length * ballVelocity;
        }

        /// <summary>
        /// Checks every triangle in the input cups model to find the smallest distance to the collider
        /// </summary>
        /// <param name="ballPos">Position of ball</param>
        /// <param name="vBall">Velocity of ball</param>
        /// <param name="possibleCups">List of coordinates of cups that the ball could collide with</param>
        /// <param name="distance">Out distance to closest triangle</param>
        /// <param name="direction">Direction after collision with closest triangle</param>
        protected void CalculateClosestTriangle(Vector3 ballPos, Vector3 vBall, List<Vector3> possibleCups, out float distance, out Vector3 direction)
        {
            distance = float.MaxValue;
            direction = vBall;

            // Go through all cups
            for (int j = 0; j < possibleCups.Count; j++)
            {
                // Translating triangle instead of ball coordinates to avoid more calculations
                Vector3 translation = ballPos - possibleCups[j];

                // Go through all triangles in the cup
                for (int i = 0; i < indicies.Count; i++)
                {
                    // Get all three points of the triangle
                    Vector3 v1 = vertices[indicies[i].A];
                    Vector3 v2 = vertices[indicies[i].B];
                    Vector3 v3 = vertices[indicies[i].C];

                    float dist;
                    Vector3 normal;
                    TriangleCollision.GetTriangleCollision(ref v1, ref v2, ref v3, indicies[i].plane, translation, vBall, out dist, out normal);

                    if (dist < distance)
                    {
                        distance = dist;
                        // Reflection about the closest triangle's normal; a later triangle
                        // replaces it only when strictly nearer.
                        direction = Vector3.Reflect(vBall, normal);
                    }
                }
            }
        }

        /// <summary>
        /// Gets distance to table
        /// </summary>
        /// <param name="basePoint">Position of ball</param>
        /// <param name="velocity">Velocity of ball</param>
        /// <param name="distance">Out the distance to table</param>
        /// <param name="direction">Out, direction after collision with table</param>
        protected void GetDistanceToTable(Vector3 basePoint, Vector3 velocity, out float distance, out Vector3 direction)
        {
            distance = float.MaxValue;
            direction = velocity;
            float d, d2;

            TriangleCollision.GetDistancesToPlane(tablePlane, basePoint, velocity, out d, out d2);
            // The table counts only when d is less than d2; otherwise the distance stays
            // float.MaxValue and the table never wins.
            if (d < d2)
            {
                distance = d;
                direction = Vector3.Reflect(velocity, tablePlane.Normal);
            }
        }

        /// <summary>
        /// Uses Bounding spheres to check wether the ball is going to collide with any cup.
        /// </summary>
        /// <param name="ballPos">Position of ball</param>
        /// <param name="ballVelocity">Velocity of ball</param>
        /// <param name="cupsPos1">List coordinates of cups on table 1</param>
        /// <param name="cupsPos2">List coordinates of cups on table 2</param>
        private List<Vector3> GetCollisionCups(Vector3 ballPos, Vector3 ballVelocity, List<Vector3> cupsPos1, List<Vector3> cupsPos2)
        {
            // Sweep sphere centred at the step's end with radius equal to the step length, so it
            // reaches back to the start point.
            BoundingSphere sphereColl = new BoundingSphere(ballPos + ballVelocity, ballVelocity.Length());
            List<Vector3> possibeCups = new List<Vector3>();

            for (int i = 0; i < cupsPos1.Count; i++)
            {
                // BoundingSphere is a struct, so moving this copy's centre leaves the shared cup
                // sphere unchanged.
                BoundingSphere tmpSphere = sphereCup;
                tmpSphere.Center = sphereCup.Center + cupsPos1[i];
                if (tmpSphere.Intersects(sphereColl))
                {
                    possibeCups.Add(cupsPos1[i]);
                }
            }
            for (int i = 0; i < cupsPos2.Count; i++)
            {
                BoundingSphere tmpSphere = sphereCup;
                tmpSphere.Center = sphereCup.Center + cupsPos2[i];
                if (tmpSphere.Intersects(sphereColl))
                {
                    possibeCups.Add(cupsPos2[i]);
                }
            }
            return possibeCups;
        }

        /// <summary>
        /// Checks if the ball is in side of one of the cups, X-Z axis only, if cup is under the ball
        /// </summary>
        /// <param name="cupsPos1">List coordinates of cups on table 1</param>
        /// <param name="cupsPos2">List coordinates of cups on table 2</param>
        public InCup CheckIfScored(Vector3 ballPos, List<Vector3> cupsPos1, List<Vector3> cupsPos2, out int cupNbr)
        {
            InCup inCup = InCup.None;
            cupNbr = -1;

            // Only a ball at most about 0.1 above the table height of 0.8 can count as in a cup.
            if (ballPos.Y > Trajectory.tableHeight + 0.1f)
            {
                return inCup;
            }

            Vector2 ballPos2d = new Vector2(ballPos.Z, ballPos.X);

            // Own cups
            for (int i = 0; i < cupsPos1.Count; i++)
            {
                Vector2 cupPos2d = new Vector2(cupsPos1[i].Z, cupsPos1[i].X);
                float distance = Vector2.Distance(ballPos2d, cupPos2d);

                // The ball's centre must lie within 0.0475 less its own radius of the cup centre
                // in X-Z; a ball radius of 0.0475 or more never scores.
                if (distance < 0.0475f- sphereBall.Radius)
                {
                    // The first list is checked first, so a ball over cups in both lists reports
                    // OwnShot; cupNbr indexes the list that matched and stays -1 for None.
                    inCup = InCup.OwnShot;
                    cupNbr = i;
                    return inCup;
                }
            }

            // Attacking team cups
            for (int i = 0; i < cupsPos2.Count; i++)
            {
                Vector2 cupPos2d = new Vector2(cupsPos2[i].Z, cupsPos2[i].X);
                float distance = Vector2.Distance(ballPos2d, cupPos2d);

                if (distance < 0.0475f - sphereBall.Radius)
                {
                    inCup = InCup.InTarget;
                    cupNbr = i;
                    return inCup;
                }
            }

            return inCup;
        }
    }
}
