/*
 * Scatters drink containers, a box-in-bag and pizza boxes over seven rectangular surface regions
 * and records each item's footprint so that no two footprints in a region overlap. The constructor
 * measures each model's extents once to build footprint templates. It then seeds each region's
 * list with fixed obstacle rectangles and calls GenerateObjects. GenerateObjects picks random
 * positions, yaws and item kinds and passes them to the AddNew* methods. Each AddNew* method fills
 * in a footprint and world matrix and hands it to AddObject, which keeps it only if it lies inside
 * the region and clears everything already listed there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace ZenvoDor
{
    class DrunkChaos
    {
        /// <summary>
        /// One generator per instance drives every random choice, so each construction yields a
        /// different layout.
        /// </summary>
        Random rng = new Random();
        /// <summary>
        /// Placement attempts per region, indexed like area and boundingRectangleList; rejected
        /// attempts are dropped, so fewer items may end up placed.
        /// </summary>
        private int[] iterations = { 75, 20, 70, 60, 30, 10, 160 };
        /// <summary>
        /// Placement regions: GenerateObjects samples midpoints using x0/z0 as the centre and x/z
        /// as the full sizes, and y0 is the surface height that items are lifted onto.
        /// </summary>
        private Rectangle2D[] area = new Rectangle2D[7];
        /// <summary>
        /// Footprint templates measured from the models in the constructor; the AddNew* methods
        /// start from these and set position, height, matrix and rotation.
        /// </summary>
        private Rectangle2D beercanRect;
        private Rectangle2D beercanTippedRect;
        private Rectangle2D biBRect;
        private Rectangle2D beerBottleRect;
        private Rectangle2D beerBottleTippedRect;
        private Rectangle2D pizzaBoxRect;

        /// <summary>
        /// Per region, the static obstacle rectangles (ObjectType.Object) plus every accepted item,
        /// each carrying its world matrix, kind and subtype; CheckIntersections tests new items
        /// against this list.
        /// </summary>
        public List<Rectangle2D>[] boundingRectangleList = new List<Rectangle2D>[7];

        /// <summary>
        /// The regions and templates must be set before any AddNew* call, and each region's list
        /// must exist before anything is added to it. Obstacles are listed before GenerateObjects
        /// so that random items avoid them.
        /// </summary>
        public DrunkChaos(Model modelBeerCan, Model modelBiB, Model modelBeerBottle, Model modelPizzaBox)
        {
            area[0] = new Rectangle2D(0.85306954f, 1.536984f, 0.961833f, 0.54f, 0);
            area[0].y0 = 0.887288f;
            area[1] = new Rectangle2D(2.1077435f, 1.536984f, 0.516821f, 0.54f, 0);
            area[1].y0 = 0.887288f;
            area[2] = new Rectangle2D(-1.068129f, 1.413102f, 1.5f, 0.847764f, 0);
            area[2].y0 = 0.906f;
            area[3] = new Rectangle2D(0.557128f, -1.557457f, 2f, 0.597764f, 0);
            area[3].y0 = 0.906f;
            area[4] = new Rectangle2D(3.6509657f, -0.7563384f, 0.176049f, 1.996049f, 0);
            area[4].y0 = 1.036707f;
            area[5] = new Rectangle2D(2.5257099f, -2.8589969f, 0.45f, 0.45f, 0f);
            area[5].y0 = 0.45f;
            area[6] = new Rectangle2D(0.9147755f, 0.00967741f, 5.465809f, 3.693323f, 0);
            area[6].y0 = 0f;

            // The measured box always contains the origin (see BuildBoundingBox), so Min
            // components are at most zero and the y0 lifts below are never negative.
            BoundingBox boundingBox = BuildBoundingBox(modelBeerCan.Meshes, Matrix.Identity);
            float width = boundingBox.Max.X - boundingBox.Min.X;
            float depth = boundingBox.Max.Z - boundingBox.Min.Z;
            float height = boundingBox.Max.Y - boundingBox.Min.Y;
            // The model's Z extent and X extent become the footprint sizes of an upright item.
            beercanRect = new Rectangle2D(0, 0, depth, width, 0);
            // Lifting by -Min.Y puts the lowest vertex at height zero; the AddNew* methods then
            // add the region's surface height.
            beercanRect.y0 = -boundingBox.Min.Y;
            // A tipped item lies along the ground, so its Y extent (length) replaces depth in the
            // footprint.
            beercanTippedRect = new Rectangle2D(0, 0, height, width, 0);
            // Lying on its side, the item's distance below its axis is its X extent rather than
            // its Y extent, so -Min.X sets the lift.
            beercanTippedRect.y0 = -boundingBox.Min.X;
            boundingBox = BuildBoundingBox(modelBiB.Meshes, Matrix.Identity);
            width = boundingBox.Max.X - boundingBox.Min.X;
            depth = boundingBox.Max.Z - boundingBox.Min.Z;
            biBRect = new Rectangle2D(0, 0, depth, width, 0);
            biBRect.y0 = -boundingBox.Min.Y;
            boundingBox = BuildBoundingBox(modelBeerBottle.Meshes, Matrix.Identity);
            width = boundingBox.Max.X - boundingBox.Min.X;
            depth = boundingBox.Max.Z - boundingBox.Min.Z;
            height = boundingBox.Max.Y - boundingBox.Min.Y;
            beerBottleRect = new Rectangle2D(0, 0, depth, width, 0);
            beerBottleRect.y0 = -boundingBox.Min.Y;
            beerBottleTippedRect = new Rectangle2D(0, 0, height, width, 0);
            beerBottleTippedRect.y0 = -boundingBox.Min.X;

            boundingBox = BuildBoundingBox(modelPizzaBox.Meshes, Matrix.Identity);
            width = boundingBox.Max.X - boundingBox.Min.X;
            depth = boundingBox.Max.Z - boundingBox.Min.Z;
            pizzaBoxRect = new Rectangle2D(0, 0, depth, width, 0);
            pizzaBoxRect.y0 = -boundingBox.Min.Y;

            boundingRectangleList[0] = new List<Rectangle2D>();
            // The box-in-bag gets one placement attempt before the containers fill area 0. If that
            // attempt falls outside the region, no box-in-bag is placed.
            AddNewBiB(0);
            GenerateObjects(0);

            boundingRectangleList[1] = new List<Rectangle2D>();
            // A fixed obstacle keeps random items off this spot in area 1.
            Rectangle2D BoundingBRect = new Rectangle2D(1.961543f, 1.675241f, 0.125413f, 0.074909f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[1].Add(BoundingBRect);
            GenerateObjects(1);

            boundingRectangleList[2] = new List<Rectangle2D>();
            BoundingBRect = new Rectangle2D(-0.468128f, 1.11422f, 0.3f, 0.25f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[2].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.2181289f, 1.711984f, 1.2f, 0.25f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[2].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.381295f, 1.30014f, 0.353696f, 0.399043f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[2].Add(BoundingBRect);
            GenerateObjects(2);

            boundingRectangleList[3] = new List<Rectangle2D>();
            BoundingBRect = new Rectangle2D(1.218564f, -1.688595f, 0.24245f, 0.246922f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[3].Add(BoundingBRect);
            // This obstacle is turned 30 degrees, so the overlap tests work against its rotated
            // corners.
            BoundingBRect = new Rectangle2D(-0.110177f, -1.594385f, 0.337076f, 0.451534f, MathHelper.ToRadians(30f));
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[3].Add(BoundingBRect);
            GenerateObjects(3);

            boundingRectangleList[4] = new List<Rectangle2D>();
            BoundingBRect = new Rectangle2D(3.665236f, -1.555941f, 0.098579f, 0.149753f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[4].Add(BoundingBRect);
            GenerateObjects(4);

            boundingRectangleList[5] = new List<Rectangle2D>();
            // Area 5 has no obstacles, so only its region bounds limit placement.
            GenerateObjects(5);

            boundingRectangleList[6] = new List<Rectangle2D>();
            // The first three rectangles cover about the same ground as areas 3, 2, and 0 with 1;
            // for example, the first matches area 3's centre and 2-unit width. This keeps floor
            // items out from under those regions.
            BoundingBRect = new Rectangle2D(0.557129f, -1.568838f, 2f, 0.625f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.218128f, 1.42444f, 1.2f, 0.905f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(0.8890125f, 1.549484f, 3.014283f, 0.655f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(0.099076f, 0, 0.027608f, 0.597607f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);

            BoundingBRect = new Rectangle2D(2.349076f, 0, 0.027608f, 0.597607f, 0);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(3.107681f, -1.744109f, 0.3f, 0.6f, MathHelper.ToRadians(-45f));
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            // These small squares come in paired grids and act as tiny point-like obstacles on the
            // floor.
            BoundingBRect = new Rectangle2D(-1.693129f, -1.506722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.243129f, -1.506722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.693129f, -1.056722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.243129f, -1.056722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.693129f, -0.856722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.243129f, -0.856722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.693129f, -0.406722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-1.243129f, -0.406722f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);

            BoundingBRect = new Rectangle2D(2.531154f, 1.661984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(2.531154f, 1.211984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(2.981154f, 1.661984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(2.981154f, 1.211984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(3.181154f, 1.661984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(3.181154f, 1.211984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(3.631154f, 1.661984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(3.631154f, 1.211984f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);

            BoundingBRect = new Rectangle2D(-0.599301f, 0.903976f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-0.996272f, 0.712244f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-0.438876f, 0.525839f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(-0.799828f, 0.351503f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);

            BoundingBRect = new Rectangle2D(0.598088f, -1.065603f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(0.995925f, -0.875674f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(0.43938f, -0.686741f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(0.801119f, -0.514046f, 0.03f, 0.03f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(1.733625f, 0.930762f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(2.055831f, 0.629879f, 0.05f, 0.05f, 0f);
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);
            BoundingBRect = new Rectangle2D(3.096478f, -1.23733f, 0.9f, 0.5f, MathHelper.ToRadians(35f));
            BoundingBRect.drink = ObjectType.Object;
            boundingRectangleList[6].Add(BoundingBRect);

            // Two pizza-box attempts run before the floor containers, so the boxes get first claim
            // on space; each attempt can still be rejected.
            AddNewPizzaBox(6);
            AddNewPizzaBox(6);
            GenerateObjects(6);
        }

        /// <summary>
        /// Runs iterations[areaNbr] attempts. Each attempt draws a yaw, a midpoint and a kind, then
        /// delegates to an AddNew* method, which may reject the result.
        /// </summary>
        private void GenerateObjects(int areaNbr)
        {
            for (int i = 0; i < iterations[areaNbr]; i++)
            {
                float rotY = (float)(2 * Math.PI * rng.NextDouble());
                // The midpoint is uniform over [x0 - x/2, x0 + x/2). For area 0 that is about
                // [0.372, 1.334). Only the midpoint is kept within range here; AddObject checks
                // the corners.
                float posX = (float)(area[areaNbr].x * rng.NextDouble() + area[areaNbr].x0 - 0.5 * area[areaNbr].x);
                float posZ = (float)(area[areaNbr].z * rng.NextDouble() + area[areaNbr].z0 - 0.5 * area[areaNbr].z);
                double rand = rng.NextDouble();

                // Raised areas get 25% tipped cans, 25% upright bottles and 50% upright cans.
                if (areaNbr != 6)
                {
                    if (rand < 0.25)
                    {
                        AddNewTippedBeercan(posX, posZ, rotY, areaNbr);
                    }
                    else if (rand < 0.5)
                    {
                        AddNewBeerBottle(posX, posZ, rotY, areaNbr);
                    }
                    else
                    {
                        AddNewBeercan(posX, posZ, rotY, areaNbr);
                    }
                }
                else
                {
                    // The floor gets 55% tipped cans, 20% tipped bottles and 25% upright cans. For
                    // example, rand = 0.6 fails the first test and passes the second, giving a
                    // tipped bottle.
                    if (rand < 0.55)
                    {
                        AddNewTippedBeercan(posX, posZ, rotY, areaNbr);
                    }
                    else if (rand < 0.75)
                    {
                        AddNewTippedBeerBottle(posX, posZ, rotY, areaNbr);
                    }
                    else
                    {
                        AddNewBeercan(posX, posZ, rotY, areaNbr);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same uniform sampling as GenerateObjects, but draws its own position and yaw
        /// because it is called outside that loop.
        /// </summary>
        private void AddNewBiB(int areaNbr)
        {
            float posX = (float)(area[areaNbr].x * rng.NextDouble() + area[areaNbr].x0 - 0.5 * area[areaNbr].x);
            float posZ = (float)(area[areaNbr].z * rng.NextDouble() + area[areaNbr].z0 - 0.5 * area[areaNbr].z);
            float rotY = (float)(2 * rng.NextDouble() * Math.PI);
            Rectangle2D objectRect = biBRect;
            objectRect.x0 = posX;
            objectRect.z0 = posZ;
            objectRect.y0 = objectRect.y0 + area[areaNbr].y0;
            // XNA matrices apply left to right: spin about the vertical axis first, then move to
            // the footprint midpoint.
            Matrix world = Matrix.CreateRotationY(rotY) * Matrix.CreateTranslation(objectRect.getMidpoint());
            objectRect.world = world;
            // The footprint gets the negated yaw so its corners turn along with the model, because
            // this box is not round.
            objectRect.rotation = -rotY;
            objectRect.drink = ObjectType.BiB;
            AddObject(objectRect, areaNbr);
        }
        /// <summary>
        /// Mirrors AddNewBiB except for the template and the kind tag.
        /// </summary>
        private void AddNewPizzaBox(int areaNbr)
        {
            float posX = (float)(area[areaNbr].x * rng.NextDouble() + area[areaNbr].x0 - 0.5 * area[areaNbr].x);
            float posZ = (float)(area[areaNbr].z * rng.NextDouble() + area[areaNbr].z0 - 0.5 * area[areaNbr].z);
            float rotY = (float)(2 * rng.NextDouble() * Math.PI);
            Rectangle2D objectRect = pizzaBoxRect;
            objectRect.x0 = posX;
            objectRect.z0 = posZ;
            objectRect.y0 = objectRect.y0 + area[areaNbr].y0;
            Matrix world = Matrix.CreateRotationY(rotY) * Matrix.CreateTranslation(objectRect.getMidpoint());
            objectRect.world = world;
            objectRect.rotation = -rotY;
            objectRect.drink = ObjectType.PizzaBox;
            AddObject(objectRect, areaNbr);
        }
        /// <summary>
        /// The caller's rotY spins the can about its own axis before tipping. A separate random
        /// rotX then sets which way the lying can points on the ground.
        /// </summary>
        private void AddNewTippedBeercan(float posX, float posZ, float rotY, int areaNbr)
        {
            float rotX = (float)(2 * rng.NextDouble() * Math.PI);
            Rectangle2D objectRect = beercanTippedRect;
            objectRect.x0 = posX;
            objectRect.z0 = posZ;
            objectRect.y0 = objectRect.y0 + area[areaNbr].y0;
            // Order matters: spin about the can's axis, then tip it 90 degrees about X onto its
            // side, then yaw it with rotX, then translate. The footprint follows only the final
            // yaw.
            Matrix world = Matrix.CreateRotationY(rotY) * Matrix.CreateRotationX((float)(Math.PI/2)) * Matrix.CreateRotationY(rotX)
                * Matrix.CreateTranslation(objectRect.getMidpoint());
            objectRect.world = world;
            objectRect.rotation = -rotX;
            objectRect.drink = ObjectType.BeerCan;
            // Next(4) gives a subtype from 0 to 3.
            objectRect.subType = rng.Next(4);
            AddObject(objectRect, areaNbr);
        }
        /// <summary>
        /// An upright can's footprint is left unrotated even though the model is spun by rotY. The
        /// footprint ignores that spin.
        /// </summary>
        private void AddNewBeercan(float posX, float posZ, float rotY, int areaNbr)
        {
            Rectangle2D objectRect = beercanRect;
            objectRect.x0 = posX;
            objectRect.z0 = posZ;
            objectRect.y0 = objectRect.y0 + area[areaNbr].y0;
            Matrix world = Matrix.CreateRotationY(rotY) * Matrix.CreateTranslation(objectRect.getMidpoint());
            objectRect.world = world;
            objectRect.rotation = 0f;
            objectRect.drink = ObjectType.BeerCan;
            objectRect.subType = rng.Next(4);

            AddObject(objectRect, areaNbr);
        }

        /// <summary>
        /// Same transform chain as AddNewTippedBeercan, using the bottle template.
        /// </summary>
        private void AddNewTippedBeerBottle(float posX, float posZ, float rotY, int areaNbr)
        {
            float rotX = (float)(2 * rng.NextDouble() * Math.PI);
            Rectangle2D objectRect = beerBottleTippedRect;
            objectRect.x0 = posX;
            objectRect.z0 = posZ;
            objectRect.y0 = objectRect.y0 + area[areaNbr].y0;
            Matrix world = Matrix.CreateRotationY(rotY) * Matrix.CreateRotationX((float)(Math.PI / 2)) * Matrix.CreateRotationY(rotX)
                * Matrix.CreateTranslation(objectRect.getMidpoint());
            objectRect.world = world;
            objectRect.rotation = -rotX;
            objectRect.drink = ObjectType.BeerBottle;
            // Bottles have two subtypes, 0 or 1.
            objectRect.subType = rng.Next(2);
            AddObject(objectRect, areaNbr);
        }
        /// <summary>
        /// Like AddNewBeercan, the upright bottle keeps an unrotated footprint regardless of rotY.
        /// </summary>
        private void AddNewBeerBottle(float posX, float posZ, float rotY, int areaNbr)
        {
            Rectangle2D objectRect = beerBottleRect;
            objectRect.x0 = posX;
            objectRect.z0 = posZ;
            objectRect.y0 = objectRect.y0 + area[areaNbr].y0;
            Matrix world = Matrix.CreateRotationY(rotY) * Matrix.CreateTranslation(objectRect.getMidpoint());
            objectRect.world = world;
            objectRect.rotation = 0f;
            objectRect.drink = ObjectType.BeerBottle;
            objectRect.subType = rng.Next(2);

            AddObject(objectRect, areaNbr);
        }

        /// <summary>
        /// Accepts an item only if all four corners lie strictly inside its region and it clears
        /// every rectangle already listed there. Otherwise the item is silently dropped.
        /// </summary>
        private void AddObject(Rectangle2D objectRect, int areaNbr)
        {
            bool withinArea = true;
            List<Point2D> points = objectRect.getCorners();
            // A corner exactly on the region edge counts as outside, because
            // CheckPointWithinRectangle rejects zero cross products.
            for (int i = 0; i < 4; i++)
            {
                bool withinArea0 = CheckPointWithinRectangle(points[i], area[areaNbr]);
                if (withinArea0 == false)
                {
                    withinArea = false;
                }
            }
            if (withinArea && !CheckIntersections(objectRect, areaNbr))
            {
                boundingRectangleList[areaNbr].Add(objectRect);
            }
        }

        private bool CheckIntersections(Rectangle2D rect, int areaNbr)
        {
            // The first item in an obstacle-free region, such as area 5, is never blocked.
            if (boundingRectangleList[areaNbr].Count == 0)
            {
                return false;
            }
            List<Point2D> cornerPoints1 = rect.getCorners();
            // Three tests run in turn: crossing edges, the new item's corners inside an existing
            // rectangle, and an existing rectangle's corners inside the new item. The corner tests
            // catch one rectangle sitting wholly inside the other, where no edges cross.
            foreach (Rectangle2D rect0 in boundingRectangleList[areaNbr])
            {
                if (CheckIntersection(rect, rect0))
                {
                    return true;
                }
                foreach (Point2D p in cornerPoints1)
                {
                    if (CheckPointWithinRectangle(p, rect0))
                    {
                        return true;
                    }
                }
                List<Point2D> cornerPoints0 = rect0.getCorners();
                foreach (Point2D p in cornerPoints0)
                {
                    if (CheckPointWithinRectangle(p, rect))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tests all 16 edge pairs and returns at the first crossing. Edge i runs from corner i to
        /// corner (i+1) % 4, so getCorners must give four corners in perimeter order.
        /// </summary>
        private bool CheckIntersection(Rectangle2D rect1, Rectangle2D rect2)
        {
            List<Point2D> cornerPoints1 = rect1.getCorners();
            List<Point2D> cornerPoints2 = rect2.getCorners();
            for (int i = 0; i < cornerPoints1.Count; i++)
            {
                Point2D P0 = cornerPoints1[i];
                // D0 is the edge vector, so the edge is P0 + s·D0 for s in [0, 1].
                Point2D D0 = cornerPoints1[(i + 1) % 4].Subtract(P0);
                for (int j = 0; j < cornerPoints2.Count; j++)
                {
                    Point2D P1 = cornerPoints2[j];
                    Point2D D1 = cornerPoints2[(j + 1) % 4].Subtract(P1);
                    if (CheckLineIntersection(P0, D0, P1, D1))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Solves P0 + s0·D0 = P1 + s1·D1 with perp-dot products; the segments meet when both
        /// parameters lie in [0, 1].
        /// </summary>
        private bool CheckLineIntersection(Point2D P0, Point2D D0, Point2D P1, Point2D D1)
        {
            float cross = D0.DotPerp(D1);
            // Parallel edges, including collinear overlapping ones, are reported as not crossing.
            if (Math.Abs(cross) < 1e-10f)
            {
                return false;
            }
            Point2D Diff = P1.Subtract(P0);
            // Example, taking DotPerp as a.x*b.z - a.z*b.x: P0 = (0,0), D0 = (2,0), P1 = (1,-1),
            // D1 = (0,2). Then cross = 4, Diff = (1,-1), s0 = 2/4 = 0.5 and s1 = 2/4 = 0.5, so
            // both edges meet at (1,0).
            float s0 = Diff.DotPerp(D1) / D0.DotPerp(D1);
            float s1 = Diff.DotPerp(D0) / D0.DotPerp(D1);
            if (s0 >= 0 && s0 <= 1 && s1 >= 0 && s1 <= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A point is inside a convex quad when it lies on the same side of every edge. This works
        /// for either corner winding, and a point on an edge or corner returns false.
        /// </summary>
        private bool CheckPointWithinRectangle(Point2D p, Rectangle2D rect)
        {
            bool returnValue = false;
            List<Point2D> corners = rect.getCorners();
            // Each value is the 2D cross product of the vectors from two consecutive corners to p,
            // and its sign gives the side of that edge. For the unit square with p = (0.5,0.5),
            // all four values are 0.5; for p = (1.5,0.5), the second value is -0.5, so the point
            // is outside.
            float resultWithinRect = (p.x - corners[0].x) * (p.z - corners[1].z) - (p.z - corners[0].z) * (p.x - corners[1].x);
            float resultWithinRect1 = (p.x - corners[1].x) * (p.z - corners[2].z) - (p.z - corners[1].z) * (p.x - corners[2].x);
            float resultWithinRect2 = (p.x - corners[2].x) * (p.z - corners[3].z) - (p.z - corners[2].z) * (p.x - corners[3].x);
            float resultWithinRect3 = (p.x - corners[3].x) * (p.z - corners[0].z) - (p.z - corners[3].z) * (p.x - corners[0].x);
            if ((resultWithinRect < 0 && resultWithinRect1 < 0 && resultWithinRect2 < 0 && resultWithinRect3 < 0) ||
                (resultWithinRect > 0 && resultWithinRect1 > 0 && resultWithinRect2 > 0 && resultWithinRect3 > 0))
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Scans every vertex position of every mesh part for per-mesh minimum and maximum corners,
        /// transforms those two corners, and merges them into one box.
        /// </summary>
        private BoundingBox BuildBoundingBox(ModelMeshCollection meshes, Matrix meshTransform)
        {
            // Because the merge starts from a zero-sized box at the origin, the result always
            // contains the origin.
            BoundingBox box = new BoundingBox();
            // Hacky fix to enable use of a constructor
            box = new BoundingBox(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));

            // For every mesh object..
            foreach (ModelMesh mesh in meshes)
            {
                // Prepare vectors to collect mesh max/min coordinates..
                Vector3 meshMin = new Vector3(float.MaxValue);
                // The min starts at float.MaxValue and the max at float.MinValue, so the first
                // vertex replaces both. A mesh with no vertices leaves them inverted, and merging
                // with the origin box then has no effect.
                Vector3 meshMax = new Vector3(float.MinValue);

                // For every mesh part..
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Get the stride (in bytes) to walk across mesh vertices
                    int vertexStride = meshPart.VertexBuffer.VertexDeclaration.VertexStride;

                    // Prepare buffer to recieve vertices of this mesh part
                    VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[meshPart.NumVertices];

                    // Take a copy of all vertices..
                    meshPart.VertexBuffer.GetData(meshPart.VertexOffset * vertexStride, vertices,
                        0, meshPart.NumVertices, vertexStride);

                    // Loop over all mesh vertices
                    Vector3 vertexPosition = new Vector3();
                    // Only Position is read; normals and texture coordinates are ignored.
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        vertexPosition = vertices[i].Position;
                        meshMin = Vector3.Min(meshMin, vertexPosition);
                        meshMax = Vector3.Max(meshMax, vertexPosition);
                    }
                }

                // Transform vectors with the respective mesh object
                meshMin = Vector3.Transform(meshMin, meshTransform);
                // Only the two corners are transformed, not every vertex. With the Identity
                // transform passed by the constructor, they stay unchanged.
                meshMax = Vector3.Transform(meshMax, meshTransform);

                // Apply to final bounding box
                BoundingBox currentMeshBounds = new BoundingBox(meshMin, meshMax);
                // CreateMerged takes the componentwise minimum of the minimums and maximum of the
                // maximums.
                box = BoundingBox.CreateMerged(box, currentMeshBounds);
            }
            return box;
        }
    }
}
