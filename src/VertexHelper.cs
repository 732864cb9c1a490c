/*
 * Reads every triangle of a model back from its vertex and index buffers into two caller-owned
 * lists. World positions are appended to one, and triangles that index those positions, with a
 * precomputed plane, to the other. Each mesh part's indices are shifted by the vertex count before
 * it, so several parts or models can share the lists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZenvoDor
{
    /// <summary>
    /// Reads a model's triangles back from its vertex and index buffers.
    /// </summary>
    static class VertexHelper
    {
        /// <summary>
        /// Appends every vertex position of the model, moved by its bone transform and then by
        /// transform, and every triangle with its three indices into vertices and its plane.
        /// </summary>
        public static void ExtractTrianglesFrom(Model model, List<Vector3> vertices,
            List<TriangleVertexIndices> indices, Matrix transform)
        {
            Matrix[] bones = new Matrix[model.Bones.Count];
            // Absolute transforms place meshes under nested bones in model space, not relative to
            // their parent bone.
            model.CopyAbsoluteBoneTransformsTo(bones);

            foreach (ModelMesh mesh in model.Meshes)
            {
                // XNA multiplies row vectors, so the bone transform applies first and transform
                // second.
                Matrix meshTransform = bones[mesh.ParentBone.Index] * transform;

                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Part index values count from part.VertexOffset, and adding the list size
                    // before this part maps them into the shared list: with 100 vertices already
                    // present, index 3 becomes 103. Vertices are never merged across parts.
                    int baseIndex = vertices.Count;

                    // Positions are read with the buffer's own stride from wherever the
                    // declaration puts them.
                    int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
                    int positionOffset = 0;
                    foreach (VertexElement element in part.VertexBuffer.VertexDeclaration.GetVertexElements())
                    {
                        if (element.VertexElementUsage == VertexElementUsage.Position)
                            positionOffset = element.Offset;
                    }

                    Vector3[] positions = new Vector3[part.NumVertices];
                    // The starting byte is the first vertex times the stride plus the position
                    // offset: stride 32, VertexOffset 10 and position at offset 0 start at byte
                    // 320. The stride argument skips the other elements between positions.
                    part.VertexBuffer.GetData(part.VertexOffset * stride + positionOffset,
                        positions, 0, part.NumVertices, stride);

                    foreach (Vector3 position in positions)
                        vertices.Add(Vector3.Transform(position, meshTransform));

                    int[] partIndices = new int[part.PrimitiveCount * 3];
                    // 16-bit indices are read as ushort and widened. StartIndex counts indices, so
                    // its byte offset is StartIndex times 2 here and times 4 for 32-bit buffers.
                    if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                    {
                        ushort[] shortIndices = new ushort[partIndices.Length];
                        part.IndexBuffer.GetData(part.StartIndex * 2, shortIndices, 0, shortIndices.Length);
                        for (int i = 0; i < shortIndices.Length; i++)
                            partIndices[i] = shortIndices[i];
                    }
                    else
                    {
                        part.IndexBuffer.GetData(part.StartIndex * 4, partIndices, 0, partIndices.Length);
                    }

                    for (int i = 0; i < partIndices.Length; i += 3)
                    {
                        TriangleVertexIndices triangle;
                        triangle.A = baseIndex + partIndices[i];
                        triangle.B = baseIndex + partIndices[i + 1];
                        triangle.C = baseIndex + partIndices[i + 2];
                        // The plane's normal direction follows the corner order A, B, C.
                        triangle.plane = new Plane(vertices[triangle.A], vertices[triangle.B], vertices[triangle.C]);
                        indices.Add(triangle);
                    }
                }
            }
        }
    }
}
