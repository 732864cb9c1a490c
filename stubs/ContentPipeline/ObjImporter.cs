// Stand-in for MonoGame's FBX/OBJ importer, whose native assimp needs a newer glibc than this
// machine has. It reads the plain OBJ subset that the game's models use (v, vt, vn, f, usemtl,
// mtllib; Kd, Ks, Ns, d and map_Kd in the .mtl) into one mesh, one geometry per material, and
// hands it to the standard ModelProcessor.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ZenvoDor.ContentPipeline
{
    [ContentImporter(".obj", DisplayName = "OBJ Importer - ZenvoDor", DefaultProcessor = "ModelProcessor")]
    public class ObjImporter : ContentImporter<NodeContent>
    {
        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            ContentIdentity identity = new ContentIdentity(filename, "ObjImporter");
            Dictionary<string, BasicMaterialContent> materials = new Dictionary<string, BasicMaterialContent>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> textureCoordinates = new List<Vector2>();

            MeshBuilder builder = MeshBuilder.StartMesh(Path.GetFileNameWithoutExtension(filename));
            // OBJ faces are counter-clockwise from the front; XNA's front faces are clockwise.
            builder.SwapWindingOrder = true;
            int normalChannel = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal());
            int textureChannel = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));

            foreach (string line in File.ReadAllLines(filename))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                switch (words[0])
                {
                    case "mtllib":
                        ReadMaterials(Path.Combine(Path.GetDirectoryName(filename), words[1]), materials, identity);
                        break;
                    case "usemtl":
                        builder.SetMaterial(materials[words[1]]);
                        break;
                    case "v":
                        builder.CreatePosition(Number(words[1]), Number(words[2]), Number(words[3]));
                        break;
                    case "vn":
                        normals.Add(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                        break;
                    case "vt":
                        // OBJ counts v up from the bottom of the image, XNA down from the top.
                        textureCoordinates.Add(new Vector2(Number(words[1]), 1 - Number(words[2])));
                        break;
                    case "f":
                        // A polygon is split into a fan of triangles around its first corner.
                        for (int i = 2; i + 1 < words.Length; i++)
                        {
                            AddCorner(builder, words[1], normalChannel, textureChannel, normals, textureCoordinates);
                            AddCorner(builder, words[i], normalChannel, textureChannel, normals, textureCoordinates);
                            AddCorner(builder, words[i + 1], normalChannel, textureChannel, normals, textureCoordinates);
                        }
                        break;
                }
            }

            MeshContent mesh = builder.FinishMesh();
            mesh.Identity = identity;
            return mesh;
        }

        /// <summary>
        /// One face corner, "position/texture/normal" with indices counted from 1.
        /// </summary>
        static void AddCorner(MeshBuilder builder, string corner, int normalChannel, int textureChannel,
                              List<Vector3> normals, List<Vector2> textureCoordinates)
        {
            // In this stub every corner must carry all three indices counted from 1: a corner
            // written "1", "1/2" or "1//3" throws, and negative indices are not handled.
            // MonoGame's assimp-based importer accepts all these OBJ forms.
            string[] indices = corner.Split('/');
            builder.SetVertexChannelData(textureChannel, textureCoordinates[int.Parse(indices[1]) - 1]);
            builder.SetVertexChannelData(normalChannel, normals[int.Parse(indices[2]) - 1]);
            builder.AddTriangleVertex(int.Parse(indices[0]) - 1);
        }

        static void ReadMaterials(string filename, Dictionary<string, BasicMaterialContent> materials,
                                  ContentIdentity identity)
        {
            BasicMaterialContent material = null;

            foreach (string line in File.ReadAllLines(filename))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;

                switch (words[0])
                {
                    case "newmtl":
                        material = new BasicMaterialContent { Name = words[1], Identity = identity };
                        materials[words[1]] = material;
                        break;
                    case "Kd":
                        material.DiffuseColor = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                        break;
                    case "Ks":
                        material.SpecularColor = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                        break;
                    case "Ns":
                        material.SpecularPower = Number(words[1]);
                        break;
                    case "d":
                        material.Alpha = Number(words[1]);
                        break;
                    case "map_Kd":
                        material.Texture = new ExternalReference<TextureContent>(
                            Path.Combine(Path.GetDirectoryName(filename), words[1]));
                        break;
                }
            }
        }

        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
