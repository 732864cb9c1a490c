using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace ZenvoDor
{
    struct Point2D
    {
        /// <summary>
        /// A struct used to store points in 2D space.
        /// </summary>
        public float x; // The x-coordinate
        public float z; // The z-coordinate

        // Constructor
        public Point2D(float xin, float zin)
        {
            x = xin;
            z = zin;
        }

        /// <summary>
        /// Subtracts one point from another (as in v = P - Q where v, P and Q are vectors)
        /// </summary>
        /// <param name="otherPoint">The point to subtract</param>
        /// <returns>A new point with the result</returns>
        public Point2D Subtract(Point2D otherPoint)
        {
            return new Point2D(this.x - otherPoint.x, this.z - otherPoint.z);
        }

        /// <summary>
        /// Used to calculate the the perpendicular dot product (as stated on MathWorld).
        /// </summary>
        /// <param name="otherPoint">Point to calculate the PerpDot with</param>
        /// <returns>The calculated PerpDot</returns>
        public float DotPerp(Point2D otherPoint)
        {
            return (this.x * otherPoint.z) - (otherPoint.x * this.z);
        }

    }

    /// <summary>
    /// A track object seen from above in the xz plane. It also holds placement (y0, world), drink
    /// type and subtype.
    /// </summary>
    struct Rectangle2D
    {
        //Object container that will hold the objects of the track.
        //All objects are seen as rectangles in the xz plane (all objects have width, depth AND height)
        public float x0; // x-coordinate of the center 
        public float z0; // z-coordinate of the center
        public float x;  // length of x-axis
        public float z;  // length of z-axis
        /// <summary>
        /// Used only by rotateCorners. A positive angle turns x toward z.
        /// </summary>
        public float rotation; // Counted positive counter-clockwise, radians
        public float y0;
        public Matrix world;
        public ObjectType drink;
        public int subType;

        public Rectangle2D(float x0in, float z0in, float xin, float zin, float rotationin)
        {
            x0 = x0in;
            z0 = z0in;
            x = xin;
            z = zin;
            rotation = rotationin;
            y0 = 0;
            // A scale of 1 gives the identity matrix.
            world = Matrix.CreateScale(1.00f);
            // Defaults to a beer can with subtype 0 until changed.
            drink = ObjectType.BeerCan;
            subType = 0;
        }

        /// <summary>
        /// Get the corners on the 2D object (named corner0 to corner3).
        /// It starts at the corner where all values are subtracted (0.5*x, 0.5*z)
        /// and then goes through the remaining three corners.
        /// </summary>
        public List<Point2D> getCorners()
        {
            // Before rotation the order is (−,−), (−,+), (+,+), (+,−). Each corner neighbours the
            // next, so the list can be walked as edges.
            List<Point2D> corner = new List<Point2D>(); //Array to store the points
            //Store points starting at the lower left corner of the rectangle
            corner.Add(new Point2D(x0 - 0.5f * x, z0 - 0.5f * z));
            corner.Add(new Point2D(x0 - 0.5f * x, z0 + 0.5f * z));
            corner.Add(new Point2D(x0 + 0.5f * x, z0 + 0.5f * z));
            corner.Add(new Point2D(x0 + 0.5f * x, z0 - 0.5f * z));

            return rotateCorners(corner);
        }

        /// <summary>
        /// This private method is used to rotate the corners around the center
        /// according to the rotation value.
        /// </summary>
        /// <param name="input">Point-array containing the non-rotated corners</param>
        /// <returns>An array containing the rotated corners</returns>
        private List<Point2D> rotateCorners(List<Point2D> input)
        {
            List<Point2D> rotated = new List<Point2D>();
            for (int i = 0; i < input.Count; i++)
            {
                // Standard 2D rotation about (x0, z0). For example, with rotation π/2 the offset
                // (1, 0) becomes (0, 1).
                float newX = (input[i].x - x0) * (float)Math.Cos(rotation) - (input[i].z - z0) * (float)Math.Sin(rotation) + x0;
                float newZ = (input[i].x - x0) * (float)Math.Sin(rotation) + (input[i].z - z0) * (float)Math.Cos(rotation) + z0;
                rotated.Add(new Point2D(newX, newZ));
            }
            return rotated;
        }

        /// <summary>
        /// Returns a 3D vector of the midpoint of the 2D object, used for
        /// collision detection.
        /// </summary>
        /// <returns>Midpoint (Vector3) of the 2D-object as (z0, y0, -x0)</returns>
        public Vector3 getMidpoint()
        {
            // Axes are remapped, not copied: world X takes z0 and world Z takes −x0. So rectangle
            // x = 2, z = 3, y0 = 0 gives (3, 0, −2).
            return new Vector3(z0, y0, -x0);
        }
    }
}
