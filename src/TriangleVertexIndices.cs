/*
 * Holds one triangle as three indices into a vertex list, with its plane.
 */
using Microsoft.Xna.Framework;

namespace ZenvoDor
{
    //container class
    public struct TriangleVertexIndices
    {
        public int A;
        public int B;
        public int C;

        public Plane plane;
    }
}
