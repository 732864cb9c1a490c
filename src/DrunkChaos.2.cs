using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZenvoDor
{
    /// <summary>
    /// Object is the default (zero) value. DrawChaos draws no model for it.
    /// </summary>
    enum ObjectType { Object = 0, BeerCan, BiB, BeerBottle, PizzaBox }; //All different objects

    //container class
    public struct TriangleVertexIndices
    {
        public int A;
        public int B;
        public int C;

        public Plane plane;
    }
}
