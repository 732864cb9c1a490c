/*
 * Sweeps a sphere of radius TrackBuilder.bettyRad from basePoint along velocity against one
 * triangle and finds the earliest contact. GetTriangleCollision tests the triangle's three edges,
 * its three vertices and its face. Each test solves for a parameter t at which the center
 * basePoint + t*velocity lies exactly one radius from that feature. The smallest t wins, and its
 * out reflection is the surface normal at that contact. float.MaxValue means no contact.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZenvoDor
{
    /// <summary>
    /// Holds only static helpers, so the empty constructor is never needed to use them.
    /// </summary>
    class TriangleCollision
    {
        public TriangleCollision()
        {
            
        }

        /// <summary>
        /// The out distance is the multiple t of velocity at first contact, not a length. If the
        /// plane is farther away than the velocity length plus the radius plus 0.01, the sphere
        /// cannot reach it, and the method returns plane.Normal and float.MaxValue.
        /// </summary>
        public static void GetTriangleCollision(ref Vector3 A, ref Vector3 B, ref Vector3 C,
            Plane plane, Vector3 basePoint, Vector3 velocity, out float distance, out Vector3 reflection)
        {
            reflection = plane.Normal;
            distance = float.MaxValue;
            float distOffTrianglePlane = Math.Abs(GetPointDistanceToPlane(plane, basePoint));
            float velLength = velocity.Length();
            if (distOffTrianglePlane > velLength + TrackBuilder.bettyRad + 0.01f) //Block/WALL + offset
                return;

            Vector3 edgeReflectionVector = Vector3.UnitY;
            // The edge result is taken as the starting best, so vertex and face hits replace it
            // only when strictly earlier.
            float edgeCollision = CheckEdgesCollisions(ref A, ref B, ref C, basePoint, velocity, out edgeReflectionVector);
            reflection = edgeReflectionVector;
            distance = edgeCollision;

            Vector3 vertexReflectionVector = Vector3.UnitY;
            float vertexCollision = CheckVerticesCollisions(ref A, ref B, ref C, basePoint,
                velocity, out vertexReflectionVector);
            if (vertexCollision < distance)
            {
                reflection = vertexReflectionVector;
                distance = vertexCollision;
            }

            float insideTriangleCollision = CheckInsideTriangleCollision(ref A, ref B, ref C, plane, basePoint, velocity);
            if (insideTriangleCollision < distance)
            {
                reflection = plane.Normal;
                distance = insideTriangleCollision;
            }
        }

        /// <summary>
        /// Signed distance, positive on the side the normal points to; it equals the true distance
        /// only when the normal has unit length.
        /// </summary>
        public static float GetPointDistanceToPlane(Plane plane, Vector3 basePoint)
        {
            float t1 = Vector3.Dot(plane.Normal, basePoint);
            float distOffTrianglePlane = t1 + plane.D;
            return distOffTrianglePlane;
        }

        /// <summary>
        /// Returns the earliest t at which the sphere touches the plane at a point inside the
        /// triangle, or float.MaxValue.
        /// </summary>
        public static float CheckInsideTriangleCollision(ref Vector3 A, ref Vector3 B, ref Vector3 C,
            Plane plane, Vector3 basePoint, Vector3 velocity)
        {
            float t0, t1;
            GetDistancesToPlane(plane, basePoint, velocity, out t0, out t1);

            float distance = float.MaxValue;

            // At t0 the center is one radius in front of the plane, so the sphere's point along
            // -Normal lies on the plane; that point is checked against the triangle.
            Vector3 testSurfacePoint = basePoint - TrackBuilder.bettyRad * plane.Normal + t0 * velocity;
            if (t0 >= 0 && PointInTriangle(ref A, ref B, ref C, ref testSurfacePoint))
            {
                distance = t0;
            }

            // From behind the plane the sphere touches it with its point along the normal.
            testSurfacePoint = basePoint + TrackBuilder.bettyRad * plane.Normal + t1 * velocity;
            // The t1 contact replaces t0 only when it is non-negative and reached first.
            if (t1 >= 0 && t1 < t0 && PointInTriangle(ref A, ref B, ref C, ref testSurfacePoint))
            {
                distance = t1;
            }

            return distance;
        }

        // gets times t where the plane is exactly one collision radius distance away
        public static void GetDistancesToPlane(Plane plane, Vector3 basePoint, Vector3 velocity, out float t0, out float t1)
        {
            t0 = 0;
            t1 = 0;
            // angle is the velocity component along the normal; near zero the plane distance never
            // changes, so neither touch time exists and both are float.MaxValue.
            float angle = Vector3.Dot(plane.Normal, velocity);
            if (angle > -float.Epsilon && angle < float.Epsilon) // Angle = 0 / velocity parallell to plane
            {
                t0 = float.MaxValue;
                t1 = float.MaxValue;
                return;
            }

            // Solves Normal·(basePoint + t*velocity) + D = ±bettyRad. With normal (0,1,0), D = 0,
            // basePoint (0,5,0), velocity (0,-1,0) and radius 1: t0 = (1-5)/-1 = 4 and t1 =
            // (-1-5)/-1 = 6.
            t0 = (TrackBuilder.bettyRad - Vector3.Dot(plane.Normal, basePoint) - plane.D) / angle;
            t1 = (-TrackBuilder.bettyRad - Vector3.Dot(plane.Normal, basePoint) - plane.D) / angle;
        }

        public static bool PointInTriangle(ref Vector3 A, ref Vector3 B, ref Vector3 C, ref Vector3 P)
        {
            //TestSurfacePoint  (P) inside plane triangle (A, B, C) ?
            Vector3 AB = B - A;
            Vector3 AC = C - A;
            Vector3 AP = P - A;

            // P is rejected if it lies on the other side of line AC from B, and in the next test
            // on the other side of line AB from C.
            Vector3 ACCrossAP = Vector3.Cross(AC, AP);
            Vector3 ACCrossAB = Vector3.Cross(AC, AB);
            if (Vector3.Dot(ACCrossAP, ACCrossAB) < 0)
                return false;

            Vector3 ABCrossAP = Vector3.Cross(AB, AP);
            Vector3 ABCrossAC = Vector3.Cross(AB, AC);
            if (Vector3.Dot(ABCrossAP, ABCrossAC) < 0)
                return false;
            // The length of the cross product is twice the triangle's area.
            float lengthABCrossAC = ABCrossAC.Length();
            // gamma and beta are the areas of ACP and ABP over the area of ABC, which are P's
            // weights toward B and C. P is inside when each is at most 1 and their sum is at most
            // 1.
            float gamma = ACCrossAP.Length() / lengthABCrossAC;
            float beta = ABCrossAP.Length() / lengthABCrossAC;
            return (gamma <= 1) && (beta <= 1) && (gamma + beta <= 1);
        }

        /// <summary>
        /// For each vertex V, the condition |basePoint + t*velocity - V|² = r² expands to P·t² +
        /// Q·t + R = 0. With basePoint (0,3,0), velocity (0,-1,0), V at the origin and r = 1: P =
        /// 1, Q = -6 and R = 8, so the roots are 2 and 4, and t = 2.
        /// </summary>
        private static float CheckVerticesCollisions(ref Vector3 A, ref Vector3 B, ref Vector3 C,
            Vector3 basePoint, Vector3 velocity, out Vector3 reflectionNormal)
        {
            float P = Vector3.Dot(velocity, velocity);
            float Q1 = 2 * Vector3.Dot(velocity, basePoint - A);
            float Q2 = 2 * Vector3.Dot(velocity, basePoint - B);
            float Q3 = 2 * Vector3.Dot(velocity, basePoint - C);
            float R1 = Vector3.Dot(basePoint - A, basePoint - A) - TrackBuilder.bettyRad * TrackBuilder.bettyRad;
            float R2 = Vector3.Dot(basePoint - B, basePoint - B) - TrackBuilder.bettyRad * TrackBuilder.bettyRad;
            float R3 = Vector3.Dot(basePoint - C, basePoint - C) - TrackBuilder.bettyRad * TrackBuilder.bettyRad;

            float lowestVertexRoot = GetLowestRoot(P, Q1, R1);
            // The normal runs from the vertex to the center at contact.
            reflectionNormal = basePoint + lowestVertexRoot * velocity - A;

            float root = GetLowestRoot(P, Q2, R2);
            if (root < lowestVertexRoot)
            {
                lowestVertexRoot = root;
                reflectionNormal = basePoint + lowestVertexRoot * velocity - B;
            }

            root = GetLowestRoot(P, Q3, R3);
            if (root < lowestVertexRoot)
            {
                lowestVertexRoot = root;
                reflectionNormal = basePoint + lowestVertexRoot * velocity - C;
            }

            reflectionNormal.Normalize();
            return lowestVertexRoot;
        }

        /// <summary>
        /// Keeps the edge with the smallest t; on a tie the earlier edge stays. The normal is
        /// normalized here because CheckEdge returns it unscaled.
        /// </summary>
        private static float CheckEdgesCollisions(ref Vector3 A, ref Vector3 B, ref Vector3 C,
            Vector3 basePoint, Vector3 velocity, out Vector3 reflectionNormal)
        {
            float AB, BC, CA;
                 
            Vector3 _reflectionNormal;
            AB = CheckEdge(ref A, ref B, basePoint, velocity, out _reflectionNormal);
            reflectionNormal = _reflectionNormal;

            BC = CheckEdge(ref B, ref C, basePoint, velocity, out _reflectionNormal);
            if (BC < AB)
            {
                AB = BC;
                reflectionNormal = _reflectionNormal;
            }

            CA = CheckEdge(ref C, ref A, basePoint, velocity, out _reflectionNormal);
            if (CA < AB)
            {
                AB = CA;
                reflectionNormal = _reflectionNormal;
            }

            reflectionNormal.Normalize();
            return AB;
        }

        /// <summary>
        /// Finds when the center is exactly one radius from the infinite line through p1 and p2,
        /// then accepts the hit only if the closest point falls between p1 and p2.
        /// </summary>
        private static float CheckEdge(ref Vector3 p1, ref Vector3 p2, Vector3 basePoint, Vector3 velocity, 
            out Vector3 reflectionNormal)
        {
            float distance = float.MaxValue;
            reflectionNormal = Vector3.UnitY;

            Vector3 baseToVertex = p1 - basePoint;
            Vector3 edge = p2 - p1;
            // a is never positive, since (edge·velocity)² ≤ |edge|²·|velocity|². GetLowestRoot
            // therefore has to reorder the roots.
            float a = edge.LengthSquared() * -velocity.LengthSquared() + (float)Math.Pow(Vector3.Dot(edge, velocity), 2);
            float b = edge.LengthSquared() * 2 * Vector3.Dot(velocity, baseToVertex) - 2 * Vector3.Dot(edge, velocity) * Vector3.Dot(edge, baseToVertex);
            float c = edge.LengthSquared() * (TrackBuilder.bettyRad * TrackBuilder.bettyRad - baseToVertex.LengthSquared()) + (float)Math.Pow(Vector3.Dot(edge, baseToVertex), 2);

            float root = GetLowestRoot(a, b, c);
            // f is the contact point's position along the edge: 0 at p1 and 1 at p2. When root is
            // float.MaxValue, f is usually far outside [0, 1], so the hit is rejected.
            float f = (Vector3.Dot(edge, velocity) * root - Vector3.Dot(edge, baseToVertex)) / edge.LengthSquared();
            if (f >= 0 && f <= 1)
            {
                distance = root;
                Vector3 intersectPoint = p1 + f * edge;
                Vector3 reflectDestination = basePoint + velocity * root;
                // Vector from the contact point on the edge to the center at contact, about one
                // radius long.
                reflectionNormal = reflectDestination - intersectPoint;
            }

            return distance;
        }

        /// <summary>
        /// Returns the smallest non-negative root of P·t² + Q·t + R = 0, or float.MaxValue when
        /// there are no real roots or both roots are negative.
        /// </summary>
        private static float GetLowestRoot(float P, float Q, float R)
        {
            float root = float.MaxValue;
            float determinant = Q * Q - 4 * P * R;

            if (determinant < 0)
                return root;

            float sqrtD = (float)Math.Sqrt(determinant);

            float r1 = (-Q - sqrtD) / (2 * P);
            float r2 = (-Q + sqrtD) / (2 * P);

            // A negative P reverses the order of the two formula results, so they are sorted
            // before being chosen.
            if (r1 > r2)
            {
                float temp = r1;
                r1 = r2;
                r2 = temp;
            }

            // When one root is negative and the other is not, as when the sphere already overlaps
            // a vertex at t = 0, the later root is returned.
            if (r1 >= 0)
                root = r1;
            else if (r2 >= 0)
                root = r2;

            return root;
        }
    }
}
