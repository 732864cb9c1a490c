// Stand-in for MonoGame's effect compiler, which needs Wine and Microsoft's shader compiler.
// The effect source is GLSL in two parts, "@vertex" and "@pixel". Each part declares its
// parameters as plain uniforms ("uniform vec4 DiffuseColor;", optionally "= 1, 1, 1, 1"),
// its vertex inputs as attributes named after their usage (position0, normal0, texcoord0) and
// writes gl_Position or gl_FragColor as usual. This processor packs the uniforms of each part
// into one constant buffer, a vec4-array uniform named after the buffer, and writes the
// result in MonoGame's OpenGL effect format (MGFX version 10): constant buffers, the two
// shaders with their samplers and attributes, the parameters and one technique with one pass.
// Matrices are multiplied from the left (position * World), as XNA's row vectors are.
// The processor parameter Defines (names split by ';') is defined at the top of both parts,
// so one source can build more than one effect.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace ZenvoDor.ContentPipeline
{
    [ContentProcessor(DisplayName = "GLSL Effect - ZenvoDor")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        const int Signature = 0x5846474D;   // "MGFX"
        const int Version = 10;
        const int OpenGLProfile = 0;

        static readonly Regex UniformPattern = new Regex(
            @"^\s*uniform\s+(float|vec3|vec4|mat4|sampler2D)\s+(\w+)\s*(?:=\s*([^;]*))?;", RegexOptions.Multiline);
        static readonly Regex AttributePattern = new Regex(
            @"^\s*attribute\s+\w+\s+(position|normal|texcoord)(\d+)\s*;", RegexOptions.Multiline);

        class Parameter
        {
            public string Name;
            public string Type;
            public float[] Value;
        }

        class Stage
        {
            public bool IsVertex;
            public string Code;
            public string BufferName;
            public int Registers;
            public List<int> BufferParameters = new List<int>();
            public List<int> BufferOffsets = new List<int>();
            public List<int> SamplerParameters = new List<int>();
            public List<string> Attributes = new List<string>();
            public List<VertexElementUsage> Usages = new List<VertexElementUsage>();
            public List<int> UsageIndices = new List<int>();
        }

        public virtual string Defines { get; set; }

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            string source = input.EffectCode.Replace("\r\n", "\n");
            string defines = "";
            foreach (string name in (Defines ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                defines += "#define " + name.Trim() + "\n";
            int vertexStart = source.IndexOf("@vertex\n", StringComparison.Ordinal);
            int pixelStart = source.IndexOf("@pixel\n", StringComparison.Ordinal);
            if (vertexStart < 0 || pixelStart < vertexStart)
                throw new InvalidContentException("The effect needs an @vertex part and then an @pixel part.", input.Identity);

            List<Parameter> parameters = new List<Parameter>();
            Stage vertex = ReadStage(true, defines, source.Substring(vertexStart + 8, pixelStart - vertexStart - 8), parameters);
            Stage pixel = ReadStage(false, defines, source.Substring(pixelStart + 7), parameters);
            List<Stage> buffers = new List<Stage>();
            foreach (Stage stage in new[] { vertex, pixel })
            {
                if (stage.Registers > 0)
                    buffers.Add(stage);
            }

            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);

            // Constant buffers.
            writer.Write(buffers.Count);
            foreach (Stage stage in buffers)
            {
                writer.Write(stage.BufferName);
                writer.Write((short)(stage.Registers * 16));
                writer.Write(stage.BufferParameters.Count);
                for (int i = 0; i < stage.BufferParameters.Count; i++)
                {
                    writer.Write(stage.BufferParameters[i]);
                    writer.Write((ushort)stage.BufferOffsets[i]);
                }
            }

            // Shaders: the vertex shader is 0 and the pixel shader 1.
            writer.Write(2);
            foreach (Stage stage in new[] { vertex, pixel })
            {
                byte[] code = Encoding.ASCII.GetBytes(stage.Code);
                writer.Write(stage.IsVertex);
                writer.Write(code.Length);
                writer.Write(code);

                writer.Write((byte)stage.SamplerParameters.Count);
                for (int s = 0; s < stage.SamplerParameters.Count; s++)
                {
                    writer.Write((byte)0);              // a 2D sampler
                    writer.Write((byte)s);              // texture slot
                    writer.Write((byte)s);              // sampler slot
                    writer.Write(false);                // the device's sampler state
                    writer.Write(parameters[stage.SamplerParameters[s]].Name);
                    writer.Write((byte)stage.SamplerParameters[s]);
                }

                bool hasBuffer = buffers.Contains(stage);
                writer.Write((byte)(hasBuffer ? 1 : 0));
                if (hasBuffer)
                    writer.Write((byte)buffers.IndexOf(stage));

                writer.Write((byte)stage.Attributes.Count);
                for (int a = 0; a < stage.Attributes.Count; a++)
                {
                    writer.Write(stage.Attributes[a]);
                    writer.Write((byte)stage.Usages[a]);
                    writer.Write((byte)stage.UsageIndices[a]);
                    writer.Write((short)0);
                }
            }

            // Parameters.
            writer.Write(parameters.Count);
            foreach (Parameter parameter in parameters)
            {
                int rows = parameter.Type == "mat4" ? 4 : parameter.Type == "sampler2D" ? 0 : 1;
                int columns = parameter.Type == "float" ? 1 : parameter.Type == "vec3" ? 3 :
                              parameter.Type == "sampler2D" ? 0 : 4;
                EffectParameterClass parameterClass = parameter.Type == "float" ? EffectParameterClass.Scalar :
                                                      parameter.Type == "mat4" ? EffectParameterClass.Matrix :
                                                      parameter.Type == "sampler2D" ? EffectParameterClass.Object :
                                                      EffectParameterClass.Vector;

                writer.Write((byte)parameterClass);
                writer.Write((byte)(parameter.Type == "sampler2D" ? EffectParameterType.Texture2D : EffectParameterType.Single));
                writer.Write(parameter.Name);
                writer.Write("");                       // semantic
                writer.Write(0);                        // annotations
                writer.Write((byte)rows);
                writer.Write((byte)columns);
                writer.Write(0);                        // elements
                writer.Write(0);                        // struct members
                for (int i = 0; i < rows * columns; i++)
                    writer.Write(i < parameter.Value.Length ? parameter.Value[i] : 0f);
            }

            // One technique with one pass and no render states of its own.
            writer.Write(1);
            writer.Write("Technique1");
            writer.Write(0);
            writer.Write(1);
            writer.Write("Pass1");
            writer.Write(0);
            writer.Write(0);
            writer.Write(1);
            writer.Write(false);
            writer.Write(false);
            writer.Write(false);
            writer.Flush();

            byte[] effect = body.ToArray();

            // The device caches effects by this key, so each effect gets its own from its bytes.
            int key = unchecked((int)2166136261);
            foreach (byte b in effect)
                key = unchecked((key ^ b) * 16777619);

            MemoryStream output = new MemoryStream();
            BinaryWriter outputWriter = new BinaryWriter(output);
            outputWriter.Write(Signature);
            outputWriter.Write((byte)Version);
            outputWriter.Write((byte)OpenGLProfile);
            outputWriter.Write(key);
            outputWriter.Write(effect);
            outputWriter.Write(Signature);
            outputWriter.Flush();

            return new CompiledEffectContent(output.ToArray());
        }

        /// <summary>
        /// Turns one part's uniforms into defines that read its constant buffer and lists its
        /// samplers and attributes.
        /// </summary>
        static Stage ReadStage(bool isVertex, string defines, string code, List<Parameter> parameters)
        {
            Stage stage = new Stage();
            stage.IsVertex = isVertex;
            stage.BufferName = (isVertex ? "vs" : "ps") + "_uniforms_vec4";

            code = UniformPattern.Replace(code, match =>
            {
                string type = match.Groups[1].Value;
                string name = match.Groups[2].Value;
                int index = parameters.FindIndex(p => p.Name == name);
                if (index < 0)
                {
                    List<float> value = new List<float>();
                    if (match.Groups[3].Success)
                    {
                        foreach (string number in match.Groups[3].Value.Split(','))
                            value.Add(float.Parse(number, CultureInfo.InvariantCulture));
                    }
                    parameters.Add(new Parameter { Name = name, Type = type, Value = value.ToArray() });
                    index = parameters.Count - 1;
                }

                if (type == "sampler2D")
                {
                    stage.SamplerParameters.Add(index);
                    return "uniform sampler2D " + name + ";";
                }

                string register = stage.BufferName + "[" + stage.Registers + "]";
                string define;
                if (type == "mat4")
                {
                    define = "mat4(" + register;
                    for (int r = 1; r < 4; r++)
                        define += ", " + stage.BufferName + "[" + (stage.Registers + r) + "]";
                    define += ")";
                }
                else
                {
                    define = register + (type == "float" ? ".x" : type == "vec3" ? ".xyz" : "");
                }

                stage.BufferParameters.Add(index);
                stage.BufferOffsets.Add(stage.Registers * 16);
                stage.Registers += type == "mat4" ? 4 : 1;
                return "#define " + name + " " + define;
            });

            foreach (Match match in AttributePattern.Matches(code))
            {
                string usage = match.Groups[1].Value;
                stage.Attributes.Add(usage + match.Groups[2].Value);
                stage.Usages.Add(usage == "position" ? VertexElementUsage.Position :
                                 usage == "normal" ? VertexElementUsage.Normal :
                                 VertexElementUsage.TextureCoordinate);
                stage.UsageIndices.Add(int.Parse(match.Groups[2].Value));
            }

            StringBuilder header = new StringBuilder();
            if (stage.Registers > 0)
                header.Append("uniform vec4 " + stage.BufferName + "[" + stage.Registers + "];\n");

            if (isVertex)
            {
                // MonoGame flips and offsets the position through posFixup, and OpenGL's depth
                // runs from -w to w where XNA's projection gives 0 to w.
                header.Append("uniform vec4 posFixup;\n");
                code = code.Replace("void main()", "void effect_main()") +
                       "\nvoid main()\n{\n    effect_main();\n" +
                       "    gl_Position.y = gl_Position.y * posFixup.y;\n" +
                       "    gl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
                       "    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n";
            }

            stage.Code = defines + header + code;
            return stage;
        }
    }
}
