/*
 * Loads the beer pong kitchen scene and draws it with custom lighting shaders. On load, each mesh
 * part's BasicEffect is replaced by a clone of either a plain lighting effect or a bump-mapped
 * one, and the material's texture, specular power, alpha and colors are copied across, so the
 * effects and normal maps must be loaded before any model. Draw renders the static room pieces and
 * then the chaos objects listed by a DrunkChaos instance. DrawCups, DrawReplayCups and DrawBall
 * place the cup and ball models at positions supplied by the caller. Every draw goes through
 * DrawModelWithEffect, which sets the matrices and view direction on each part before drawing the
 * mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZenvoDor
{
    class QualaFenKitchen
    {
        /// <summary>
        /// These act only as templates: each mesh part gets its own clone, so these instances are
        /// never drawn directly.
        /// </summary>
        Effect lightningEffect;
        Effect lightningBumpMapEffect;
        /// <summary>
        /// Each normal map is shared by every part of the bump-mapped model it is passed to.
        /// </summary>
        Texture2D tileNormalMap;
        Texture2D wallsNormalMap;
        Texture2D ceilingNormalMap;

        Model kitchen, tiles, walls, stuff, kitchenCeiling, korridorCeiling;
        Model beerCup, ball;
        Model beerCan_1, beerCan_2, beerCan_3, beerCan_4, BiB, beerBottle_1, beerBottle_2, pizzaBox;
        /// <summary>
        /// Supplies the nested Rectangle2D lists that DrawChaos walks.
        /// </summary>
        DrunkChaos chaos; 

        /// <summary>
        /// A translation by zero is the identity, so the room geometry is drawn in its own model
        /// coordinates.
        /// </summary>
        Matrix worldMatrix;

        public QualaFenKitchen(ContentManager Content)
        {
            // These must load before the model calls below, which clone the effects and bind the
            // normal maps.
            lightningEffect = Content.Load<Effect>("Beerpong/3Dstuff/Lightning");
            lightningBumpMapEffect = Content.Load<Effect>("Beerpong/3Dstuff/LightningBumpMap");
            tileNormalMap = Content.Load<Texture2D>("Beerpong/3Dstuff/TileNormalMap");
            wallsNormalMap = Content.Load<Texture2D>("Beerpong/3Dstuff/WallNormalMap");
            ceilingNormalMap = Content.Load<Texture2D>("Beerpong/3Dstuff/CeilingNormalMap");

            // The values after the normal map are bump-map scaling, bump constant and ambient
            // intensity; for example, the walls pass a scaling of 55 where the floor passes 1.
            tiles = LoadModelBumpMap("Beerpong/3Dstuff/Tiles", Content, tileNormalMap, 1f, 0.2f, 0.6f);
            walls = LoadModelBumpMap("Beerpong/3Dstuff/Walls", Content, wallsNormalMap, 55f, 0.15f, 0.575f);
            kitchen = LoadModel("Beerpong/3Dstuff/Kitchen", Content, 0.55f);
            stuff = LoadModel("Beerpong/3Dstuff/Stuff", Content, 0.55f);
            kitchenCeiling = LoadModelBumpMap("Beerpong/3Dstuff/KitchenCeiling", Content, ceilingNormalMap, 50f, 0.35f, 0.8f);
            korridorCeiling = LoadModel("Beerpong/3Dstuff/KorridorCeiling", Content, 0.85f);
            // Cup and ball pass their own light positions, while every other plain-lit model gets
            // (0, 2, -1.21, 1) from the shorter overload; the cup's fourth component is 0 where
            // the others use 1.
            beerCup = LoadModel("Beerpong/3Dstuff/Beercup", Content, 0.7f, new Vector4(new Vector3(2, 5, 1.2f), 0));
            ball = LoadModel("Beerpong/3Dstuff/Ball", Content, 0.65f, new Vector4(0, 10, -1.21f, 1));

            //Model of the crazy drunk.
            beerCan_1   = LoadModel("Beerpong/3Dstuff/Chaos/BeerCan_1", Content, 0.5f);
            beerCan_2   = LoadModel("Beerpong/3Dstuff/Chaos/BeerCan_2", Content, 0.5f);
            beerCan_3   = LoadModel("Beerpong/3Dstuff/Chaos/BeerCan_3", Content, 0.5f);
            beerCan_4   = LoadModel("Beerpong/3Dstuff/Chaos/BeerCan_4", Content, 0.5f);
            BiB         = LoadModel("Beerpong/3Dstuff/Chaos/BiB", Content, 0.55f);
            beerBottle_1= LoadModel("Beerpong/3Dstuff/Chaos/BeerBottle_1", Content, 0.55f);
            beerBottle_2= LoadModel("Beerpong/3Dstuff/Chaos/BeerBottle_2", Content, 0.55f);
            pizzaBox    = LoadModel("Beerpong/3Dstuff/PizzaBox", Content, 0.45f);
            // Only the first can and bottle variants are handed to DrunkChaos; the other variants
            // are chosen in DrawChaos by subType.
            chaos       = new DrunkChaos(beerCan_1, BiB, beerBottle_1, pizzaBox);

            

            worldMatrix = Matrix.CreateTranslation(Vector3.Zero);
        }

        public void Draw(Matrix view, Matrix projection, Vector3 viewVector)
        {
            // Static room pieces first, then the chaos objects; cups and ball have separate draw
            // methods.
            DrawModelWithEffect(walls, worldMatrix, view, projection, viewVector);
            DrawModelWithEffect(kitchenCeiling, worldMatrix, view, projection, viewVector);
            DrawModelWithEffect(korridorCeiling, worldMatrix, view, projection, viewVector);
            DrawModelWithEffect(tiles, worldMatrix, view, projection, viewVector);
            DrawModelWithEffect(kitchen, worldMatrix, view, projection, viewVector);
            DrawModelWithEffect(stuff, worldMatrix, view, projection, viewVector);
            DrawChaos(view, projection, viewVector);
        }

        public void DrawCups(List<BeerPongTeam> teams, Matrix view, Matrix projection, Vector3 viewVector)
        {
            foreach (BeerPongTeam team in teams)
            {
                // Each cup is only translated, never rotated or scaled.
                foreach(Vector3 cupPos in team.cups)
                {
                    DrawModelWithEffect(beerCup, Matrix.CreateTranslation(cupPos), view, projection, viewVector);
                }
            }
        }

        public void DrawBall(Vector3 ballPos, Matrix view, Matrix projection, Vector3 viewVector)
        {
            DrawModelWithEffect(ball, Matrix.CreateTranslation(ballPos), view, projection, viewVector);
        }
        
        /// <summary>
        /// Same as DrawCups, but for a flat list of positions instead of per-team lists.
        /// </summary>
        public void DrawReplayCups(List<Vector3> cupPos, Matrix view, Matrix projection, Vector3 viewVector)
        {
            foreach (Vector3 cupPosition in cupPos)
                DrawModelWithEffect(beerCup, Matrix.CreateTranslation(cupPosition), view, projection, viewVector);
        }
        
        private void DrawChaos(Matrix view, Matrix projection, Vector3 viewVector)
        {
            //Draws an object from the chaosList
            foreach (List<Rectangle2D> subList in chaos.boundingRectangleList)
            {
                foreach (Rectangle2D tempObj in subList)
                {
                    if (tempObj.drink == ObjectType.BeerCan)
                    {
                        //4 different cantyps
                        if (tempObj.subType == 0)
                        {
                            DrawModelWithEffect(beerCan_1, tempObj.world, view, projection, viewVector);
                        }
                        else
                        {
                            if (tempObj.subType == 1)
                            {
                                DrawModelWithEffect(beerCan_2, tempObj.world, view, projection, viewVector);
                            }
                            else if (tempObj.subType == 2)
                            {
                                DrawModelWithEffect(beerCan_3, tempObj.world, view, projection, viewVector);
                            }
                            else
                            {
                                DrawModelWithEffect(beerCan_4, tempObj.world, view, projection, viewVector);
                            }
                        }
                    }
                    else
                    {
                        //Draws a bib
                        if (tempObj.drink == ObjectType.BiB)
                        {
                            DrawModelWithEffect(BiB, tempObj.world, view, projection, viewVector);
                        }
                        else
                        {
                            //Draws beerbottle
                            if (tempObj.drink == ObjectType.BeerBottle)
                            {
                                // subType 0 selects the first bottle model; any other value
                                // selects the second.
                                if (tempObj.subType == 0)
                                {
                                    DrawModelWithEffect(beerBottle_1, tempObj.world, view, projection, viewVector);
                                }
                                else
                                {
                                    DrawModelWithEffect(beerBottle_2, tempObj.world, view, projection, viewVector);
                                }
                            }
                            else
                            {
                                //Draws pizzabox
                                if (tempObj.drink == ObjectType.PizzaBox)
                                {
                                    DrawModelWithEffect(pizzaBox, tempObj.world, view, projection, viewVector);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DrawModelWithEffect(Model model, Matrix world, Matrix view, Matrix projection, Vector3 viewVector)
        {
            // Every part gets its parameters before mesh.Draw draws the whole mesh. The indexer
            // returns null for a parameter name the effect lacks, so only models whose effects
            // were replaced by the loaders below can be drawn here.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Bone then world, the same order as the inverse-transpose below.
                    part.Effect.Parameters["World"].SetValue(mesh.ParentBone.Transform * world);
                    part.Effect.Parameters["View"].SetValue(view);
                    part.Effect.Parameters["Projection"].SetValue(projection);
                    // Normals need the inverse-transpose of the same bone-times-world product, so
                    // lighting stays correct when that transform scales unevenly.
                    Matrix worldInverseTranspose = Matrix.Transpose(Matrix.Invert(mesh.ParentBone.Transform*world));
                    part.Effect.Parameters["WorldInverseTranspose"].SetValue(worldInverseTranspose);
                    // The shader receives the negated view vector at unit length; a zero vector
                    // would normalize to NaN components.
                    part.Effect.Parameters["ViewVector"].SetValue(Vector3.Normalize(-viewVector));
                }
                mesh.Draw();
            }
        }

        private Model LoadModel(string assetName, ContentManager Content, float AmbientLightIntensity)
        {
            return LoadModel(assetName, Content, AmbientLightIntensity, new Vector4(0, 2, -1.21f, 1));
        }

        private Model LoadModel(string assetName, ContentManager Content, float AmbientLightIntensity, Vector4 lightPos)
        {
            // ContentManager caches models by asset name, so the effect swap below changes that
            // cached instance; loading the same asset through this method a second time would fail
            // the BasicEffect cast.
            Model newModel = Content.Load<Model>(assetName);

            foreach (ModelMesh mesh in newModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // The texture and material values are read before the effect is replaced,
                    // because the BasicEffect is the only place they are stored.
                    Texture2D currentTexture = part.Effect.Parameters["Texture"].GetValueTexture2D();
                    // Assumes the model was built with BasicEffect; any other effect type throws
                    // InvalidCastException here.
                    BasicEffect currentBasicEffect = (BasicEffect)part.Effect;

                    float SpecularPower = currentBasicEffect.SpecularPower;
                    float Transparency = currentBasicEffect.Alpha;
                    // The ambient color is always white, so each model's ambient level comes only
                    // from AmbientLightIntensity.
                    Vector3 AmbientColor = Vector3.One;
                    Vector3 DiffuseColor = currentBasicEffect.DiffuseColor;
                    Vector3 SpecularColor = currentBasicEffect.SpecularColor;
                    Vector3 EmissiveColor = currentBasicEffect.EmissiveColor;

                    // Cloning gives each part its own parameter set, so one part's texture and
                    // colors do not overwrite another's.
                    part.Effect = lightningEffect.Clone();

                    part.Effect.Parameters["AmbientLightIntensity"].SetValue(AmbientLightIntensity);
                    part.Effect.Parameters["ModelTexture"].SetValue(currentTexture);
                    // Shininess is ten times the specular power; a material power of 16 becomes
                    // 160.
                    part.Effect.Parameters["Shininess"].SetValue(SpecularPower * 10);
                    part.Effect.Parameters["Transparancy"].SetValue(Transparency);
                    part.Effect.Parameters["DiffuseLightPos"].SetValue(lightPos);
                    part.Effect.Parameters["SpecularColor"].SetValue(new Vector4(SpecularColor, 1));
                    part.Effect.Parameters["AmbientColor"].SetValue(new Vector4(AmbientColor, 1));
                    part.Effect.Parameters["DiffuseColor"].SetValue(new Vector4(DiffuseColor, 1));
                    part.Effect.Parameters["EmissiveColor"].SetValue(new Vector4(EmissiveColor, 1));

                }
            }

            return newModel;
        }

        private Model LoadModelBumpMap(string assetName, ContentManager Content, Texture2D normalMap, float bumpMapScaling, float bumpConstant, float AmbientLightIntensity)
        {
            Model newModel = Content.Load<Model>(assetName);

            foreach (ModelMesh mesh in newModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Texture2D currentTexture = part.Effect.Parameters["Texture"].GetValueTexture2D();
                    BasicEffect currentBasicEffect = (BasicEffect)part.Effect;

                    float SpecularPower = currentBasicEffect.SpecularPower;
                    float Transparency = currentBasicEffect.Alpha;
                    Vector3 AmbientColor = Vector3.One;
                    Vector3 DiffuseColor = currentBasicEffect.DiffuseColor;
                    Vector3 SpecularColor = currentBasicEffect.SpecularColor;

                    // Copies the same material values as LoadModel, but without the emissive color
                    // or a light position, and adds the normal map and its two bump settings.
                    part.Effect = lightningBumpMapEffect.Clone();

                    part.Effect.Parameters["AmbientLightIntensity"].SetValue(AmbientLightIntensity);
                    part.Effect.Parameters["ModelTexture"].SetValue(currentTexture);
                    part.Effect.Parameters["Shininess"].SetValue(SpecularPower * 10);
                    part.Effect.Parameters["Transparancy"].SetValue(Transparency);
                    part.Effect.Parameters["SpecularColor"].SetValue(new Vector4(SpecularColor, 1));
                    part.Effect.Parameters["AmbientColor"].SetValue(new Vector4(AmbientColor, 1));
                    part.Effect.Parameters["DiffuseColor"].SetValue(new Vector4(DiffuseColor, 1));
                    part.Effect.Parameters["NormalMap"].SetValue(normalMap);
                    part.Effect.Parameters["BumpMapScaling"].SetValue(bumpMapScaling);
                    part.Effect.Parameters["BumpConstant"].SetValue(bumpConstant);

                }
            }

            return newModel;
        }

    }
}
