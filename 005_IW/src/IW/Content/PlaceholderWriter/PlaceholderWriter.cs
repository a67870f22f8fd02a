using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace IW.PlaceholderWriter
{
    /// <summary>
    /// Writes blank placeholders, as MonoGame 3.8.3 XNB files (DesktopGL), for the content that mgcb
    /// can't build on these machines: the three sprite effects, as MGFX effects whose GLSL pixel shader
    /// passes the sprite's colour through, and the models, each one bone and one square, the skinned
    /// ones with the game's SkinningData holding every clip that the code asks for.
    /// Argument: the content output folder (Content/bin/DesktopGL).
    /// </summary>
    static class Program
    {
        const string PixelShader =
            "#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n" +
            "uniform sampler2D ps_s0;\nuniform sampler2D ps_s1;\n" +
            // SpriteBatch's vertex shader stays in use, so its varyings are declared here.
            "varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

        const string Hercules = "idle walk death ability1 ability2 ability1s ability4 ability2s ability3s charge dance dance2";
        const string Mantis = "idle walk death slash1 slash2 slash1s bite bite2 flip charge1 charge2 standup standdown counter storm dance dance2 dance3";
        const string Bug = "|1.5|0.8 0.25 0.2|";
        const string Rock = "|4|0.45 0.4 0.35|";

        /// <summary>
        /// Skinned models: asset, half side of the square, diffuse colour, clip names (Hero, Enemy,
        /// PlayEngine and Preview look the clips up by name; level items take whichever comes first).
        /// </summary>
        static readonly string[] Skinned =
        {
            "herkules|2|0.3 0.8 0.3|" + Hercules,
            "mantis|2|0.3 0.8 0.3|" + Mantis,
            "Models/Bugs/mantis|2|0.3 0.8 0.3|" + Mantis,
            "Models/Objects/hook|1|0.9 0.8 0.2|idle",
            "Models/Bugs/mravec5" + Bug + "PoseLib walk ArmatureAction ability1 ability2 idle1",
            "Models/Bugs/tant" + Bug + "PoseLib walk death attack jump attack2",
            "Models/Bugs/dummy" + Bug + "idle",
            "Models/Bugs/ant2" + Bug + "idle walk ArmatureAction ability1 ability2 heal",
            "Models/Bugs/rapid" + Bug + "idle walk death attack",
            "Models/Bugs/mandi" + Bug + "idle walk death bite",
            "Models/Bugs/leaper" + Bug + "idle walk death attack frenzy",
            "Models/Bugs/digger" + Bug + "idle death center left right",
            "Models/Walls/mantinel|4|0.5 0.5 0.5|idle",
            "Models/Objects/platform|3.5|0.2 0.7 0.9|idle",
            "Models/Objects/ball|2|0.3 0.4 0.9|idle",
            "Models/Objects/button|0.75|0.9 0.5 0.1|idle",
            "Models/Objects/door|4|0.6 0.35 0.15|idle",
            "Models/Objects/reset|3|0.7 0.3 0.8|idle",
            "Models/Objects/rock_1_1" + Rock + "idle",
            "Models/Objects/rock_1_2" + Rock + "idle",
            "Models/Objects/rock_1_3" + Rock + "idle",
            "Models/Objects/rock_1_4" + Rock + "idle",
            "Models/Objects/rock_2_1" + Rock + "idle",
            "Models/Objects/rock_2_2" + Rock + "idle",
            "Models/Objects/rock_4_1" + Rock + "idle",
        };

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PlaceholderWriter <content output folder>");
                return 1;
            }
            string folder = args[0];
            // MonoGame caches effects by their key, so each effect has its own.
            string[] effects = { "MenuEffect", "AlphaMap", "BWEffect" };
            for (int i = 0; i < effects.Length; i++)
                Save(folder, effects[i], new[] { "Microsoft.Xna.Framework.Content.EffectReader" }, w =>
                {
                    w.Write7BitEncodedInt(0);
                    w.Write7BitEncodedInt(1);
                    byte[] mgfx = Effect(0x49570001 + i);
                    w.Write(mgfx.Length);
                    w.Write(mgfx);
                });
            foreach (string line in Skinned)
            {
                string[] f = line.Split('|');
                Model(folder, f[0], float.Parse(f[1], CultureInfo.InvariantCulture), f[2], "Pics/Textures/paper", false, f[3].Split(' '));
            }
            // The ground lies in the XZ plane (DisplayGround turns it flat) with the level's texture;
            // the summary's stamp faces its camera.
            Model(folder, "planae", 8.18f, "1 1 1", "road_0", true, null);
            Model(folder, "Models/Objects/stamp", 3, "0.8 0.1 0.1", "", false, null);
            Console.WriteLine("Placeholder effects and models written to " + folder);
            return 0;
        }

        /// <summary>
        /// An MGFX effect (version 10, OpenGL profile): one pixel shader with the sprite's texture
        /// (slot 0) and MaskTexture (slot 1), the parameters the game sets, one technique, one pass.
        /// </summary>
        static byte[] Effect(int key)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter m = new BinaryWriter(stream);
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            m.Write((byte)10);
            m.Write((byte)0);
            m.Write(key);
            m.Write(0);                             // constant buffers
            m.Write(1);                             // shaders
            m.Write(false);                         // a pixel shader
            byte[] glsl = Encoding.ASCII.GetBytes(PixelShader);
            m.Write(glsl.Length);
            m.Write(glsl);
            m.Write((byte)2);
            for (int slot = 0; slot < 2; slot++)
            {
                m.Write((byte)0);                   // Sampler2D
                m.Write((byte)slot);                // texture slot
                m.Write((byte)slot);                // sampler slot
                m.Write(false);                     // no sampler state of its own
                m.Write("ps_s" + slot);
                m.Write((byte)(2 + slot));          // its parameter
            }
            m.Write((byte)0);                       // constant buffers used
            m.Write((byte)0);                       // vertex attributes
            m.Write(4);
            Parameter(m, "x", false);
            Parameter(m, "CDAmount", false);
            Parameter(m, "Texture", true);
            Parameter(m, "MaskTexture", true);
            m.Write(1);                             // techniques
            m.Write("Placeholder");
            m.Write(0);
            m.Write(1);                             // passes
            m.Write("P0");
            m.Write(0);
            m.Write(-1);                            // no vertex shader: SpriteBatch's stays
            m.Write(0);                             // pixel shader 0
            m.Write(false);                         // no blend, depth or rasterizer state
            m.Write(false);
            m.Write(false);
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            return stream.ToArray();
        }

        static void Parameter(BinaryWriter m, string name, bool texture)
        {
            m.Write((byte)(texture ? 3 : 0));       // class Object or Scalar
            m.Write((byte)(texture ? 7 : 3));       // type Texture2D or Single
            m.Write(name);
            m.Write("");                            // semantic
            m.Write(0);                             // annotations
            m.Write((byte)(texture ? 0 : 1));       // rows
            m.Write((byte)(texture ? 0 : 1));       // columns
            m.Write(0);                             // elements
            m.Write(0);                             // struct members
            if (!texture)
                m.Write(0f);
        }

        /// <summary>
        /// A model of one bone and one square of side 2 * half, in the XY plane facing +Z (or the XZ
        /// plane facing +Y), wound clockwise as seen from its front. With clips it is skinned: a
        /// SkinnedEffect and, in Model.Tag, SkinningData for the one bone; else a BasicEffect.
        /// </summary>
        static void Model(string folder, string asset, float half, string colour, string texture, bool xz, string[] clips)
        {
            bool skinned = clips != null;
            // External references are relative to the model's own folder.
            if (texture != "")
                texture = string.Concat(Enumerable.Repeat("../", asset.Count(c => c == '/'))) + texture;
            string[] readers =
            {
                "Microsoft.Xna.Framework.Content.ModelReader",
                "Microsoft.Xna.Framework.Content.VertexDeclarationReader",
                "Microsoft.Xna.Framework.Content.VertexBufferReader",
                "Microsoft.Xna.Framework.Content.IndexBufferReader",
                skinned ? "Microsoft.Xna.Framework.Content.SkinnedEffectReader" : "Microsoft.Xna.Framework.Content.BasicEffectReader",
                "SkinnedModel.SkinningDataReader, IW",
            };
            Save(folder, asset, skinned ? readers : readers.Take(5).ToArray(), w =>
            {
                w.Write7BitEncodedInt(3);           // shared: vertex buffer, index buffer, effect
                w.Write7BitEncodedInt(1);
                w.Write(1u);                        // bones
                w.Write7BitEncodedInt(0);           // no name
                Identity(w);
                w.Write((byte)0);                   // no parent
                w.Write(0u);                        // no children
                w.Write(1);                         // meshes
                w.Write7BitEncodedInt(0);           // no name
                w.Write((byte)1);                   // parent bone 0
                w.Write(0f); w.Write(0f); w.Write(0f); w.Write(half * 1.5f);
                w.Write7BitEncodedInt(0);           // no tag
                w.Write(1);                         // parts
                w.Write(0);                         // vertex offset
                w.Write(4);                         // vertices
                w.Write(0);                         // start index
                w.Write(2);                         // triangles
                w.Write7BitEncodedInt(0);           // no tag
                w.Write7BitEncodedInt(1);
                w.Write7BitEncodedInt(2);
                w.Write7BitEncodedInt(3);
                w.Write((byte)1);                   // root bone 0
                if (skinned)
                {
                    w.Write7BitEncodedInt(6);
                    w.Write(clips.Length);
                    foreach (string clip in clips)
                    {
                        w.Write(clip);
                        w.Write(TimeSpan.FromSeconds(1).Ticks);
                        w.Write(0);                 // no keyframes: the bone keeps its bind pose
                    }
                    w.Write(1);
                    Identity(w);                    // bind pose
                    Identity(w);                    // inverse bind pose
                    w.Write(-1);                    // the root has no parent
                }
                else
                    w.Write7BitEncodedInt(0);

                // Vertex buffer: position, normal, texture coordinate (and blend indices and weights).
                w.Write7BitEncodedInt(3);
                w.Write(skinned ? 52 : 32);
                w.Write(skinned ? 5 : 3);
                int[] elements = { 0, 2, 0, 12, 2, 3, 24, 1, 2, 32, 5, 6, 36, 3, 7 };
                for (int i = 0; i < (skinned ? 15 : 9); i += 3)
                {
                    w.Write(elements[i]);
                    w.Write(elements[i + 1]);
                    w.Write(elements[i + 2]);
                    w.Write(0);
                }
                w.Write(4u);
                float z = skinned ? 0.5f : 0;
                float[,] corners = { { -1, 1 }, { 1, 1 }, { 1, -1 }, { -1, -1 } };
                for (int v = 0; v < 4; v++)
                {
                    float a = corners[v, 0] * half, b = corners[v, 1] * half;
                    if (xz) { w.Write(a); w.Write(0f); w.Write(-b); w.Write(0f); w.Write(1f); w.Write(0f); }
                    else { w.Write(a); w.Write(b); w.Write(z); w.Write(0f); w.Write(0f); w.Write(1f); }
                    w.Write((corners[v, 0] + 1) / 2);
                    w.Write((1 - corners[v, 1]) / 2);
                    if (skinned)
                    {
                        w.Write(0);                 // bone 0, with all the weight
                        w.Write(1f); w.Write(0f); w.Write(0f); w.Write(0f);
                    }
                }

                w.Write7BitEncodedInt(4);
                w.Write(true);                      // 16-bit indices
                w.Write(12);
                foreach (short index in new short[] { 0, 1, 2, 0, 2, 3 })
                    w.Write(index);

                w.Write7BitEncodedInt(5);
                w.Write(texture);
                if (skinned)
                    w.Write(4);                     // weights per vertex
                foreach (string c in colour.Split(' '))
                    w.Write(float.Parse(c, CultureInfo.InvariantCulture));
                for (int i = 0; i < 6; i++)
                    w.Write(0f);                    // emissive and specular colour
                w.Write(16f);                       // specular power
                w.Write(1f);                        // alpha
                if (!skinned)
                    w.Write(false);                 // no vertex colours
            });
        }

        static void Identity(BinaryWriter w)
        {
            for (int i = 0; i < 16; i++)
                w.Write(i % 5 == 0 ? 1f : 0f);
        }

        /// <summary>
        /// Writes an uncompressed XNB file: header, type readers, then what write puts (shared
        /// resource count, the asset, the shared resources).
        /// </summary>
        static void Save(string folder, string asset, string[] readers, Action<BinaryWriter> write)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write(reader);
                w.Write(0);                         // reader version
            }
            write(w);
            string path = Path.Combine(folder, asset + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                file.Write(Encoding.ASCII.GetBytes("XNBd"));
                file.Write((byte)5);
                file.Write((byte)0);
                file.Write((int)body.Length + 10);
                file.Write(body.ToArray());
            }
        }
    }
}
