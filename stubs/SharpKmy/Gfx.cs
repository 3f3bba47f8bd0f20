// Stand-in for SharpKmyGfx, the maker's native renderer: no window; it keeps state and prints the text drawn each frame.
using System;
using System.Collections.Generic;
using System.IO;
using SharpKmyMath;

namespace SharpKmyGfx
{
    public enum TEXTUREFFORMAT
    {
        DEFAULT,
        RGBA,
        A8B8G8R8
    }

    public class Font
    {
        public string Name;
        public int Size;

        public Font(string name, int size)
        {
            Name = name;
            Size = size;
        }
    }

    public class Texture
    {
        private int width = 1;
        private int height = 1;

        /// <summary>
        /// Unlike the native loader, this reads no pixels, only the size in a PNG header; a
        /// missing, unreadable or non-PNG file leaves the texture at its 1 by 1 default.
        /// </summary>
        public static Texture load(string path)
        {
            var tex = new Texture();
            int w, h;
            if (readPngSize(path, out w, out h))
            {
                tex.create(w, h, false, 0);
            }
            return tex;
        }

        /// <summary>
        /// Nothing is decoded: a 3 by 2 PNG gives six pixels with every bit set, and any other file
        /// gives a null image with a size of 0 by 0.
        /// </summary>
        public static void getColor(string path, out uint[] image, out int width, out int height)
        {
            image = null;
            if (readPngSize(path, out width, out height))
            {
                image = new uint[width * height];
                for (int i = 0; i < image.Length; i++)
                {
                    image[i] = 0xffffffff;
                }
            }
        }

        // The size from a PNG header; anything else counts as missing.
        private static bool readPngSize(string path, out int width, out int height)
        {
            width = height = 0;
            try
            {
                if (path == null || !File.Exists(path))
                {
                    return false;
                }
                var b = new byte[24];
                using (var s = File.OpenRead(path))
                {
                    if (s.Read(b, 0, 24) < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G')
                    {
                        return false;
                    }
                }
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return width > 0 && height > 0;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void create(int width, int height, bool mipmap, int format)
        {
            this.width = width;
            this.height = height;
        }

        public int getWidth()
        {
            return width;
        }

        public int getHeight()
        {
            return height;
        }

        /// <summary>
        /// Empty here: the pixels are not kept, so nothing stored this way is ever read back.
        /// </summary>
        public void storeSubPixel2D(int x, int y, int w, int h, uint[] pixels, TEXTUREFFORMAT format, int srcX, int srcY, int pitch, int level = 0)
        {
        }

        /// <summary>
        /// No count is kept in this stub; addRef, removeRef and Release do nothing.
        /// </summary>
        public void addRef()
        {
        }

        public void removeRef()
        {
        }

        public void Release()
        {
        }
    }

    public static class SpriteBatch
    {
        /// <summary>
        /// The font and the position are ignored; only the string is passed on.
        /// </summary>
        public static void drawText(Font font, string text, int x, int y)
        {
            SharpKmy.Entry.addText(text);
        }

        public static void drawSprite(Texture tex, int x, int y, int w, int h)
        {
        }
    }

    public class Render
    {
        private static readonly Render left = new Render();
        private static readonly Render right = new Render();
        private Matrix4 proj = Matrix4.identity();
        private Matrix4 view = Matrix4.identity();

        public static Render getRenderL()
        {
            return left;
        }

        public static Render getRenderR()
        {
            return right;
        }

        public static bool isSameScene(Render a, Render b)
        {
            return a == b;
        }

        public void setViewMatrix(Matrix4 proj, Matrix4 view)
        {
            this.proj = proj;
            this.view = view;
        }

        public void getViewMatrix(ref Matrix4 proj, ref Matrix4 view)
        {
            proj = this.proj;
            view = this.view;
        }
    }

    public class Drawable : IDisposable
    {
        public virtual void draw(Render scn)
        {
        }

        public void Release()
        {
        }

        public void Dispose()
        {
            Release();
        }
    }

    public class Shader
    {
        public static Shader load(string name)
        {
            return new Shader();
        }

        public void Release()
        {
        }
    }

    public class Material : IDisposable
    {
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(bool skinned, string shaderName, Guid guid)
        {
        }

        public void setTexture(string name, Texture tex)
        {
            textures[name] = tex;
        }

        public void Dispose()
        {
        }
    }

    public class MaterialInstance : IDisposable
    {
        public readonly Material material;

        public MaterialInstance(Material material)
        {
            this.material = material;
        }

        public void Dispose()
        {
        }
    }

    public class ModelData
    {
    }

    public class Geometry
    {
    }

    public struct VertexPositionNormalMapTexture2Color
    {
        public Vector3 pos;
        public Vector3 normal;
        public Vector2 tc;
        public Vector2 tc2;
        public uint color;
    }

    // Base of the instances placed in the scene: they only keep what they are told.
    public class SceneInstance : Drawable
    {
        public uint displayID;
        public ushort pickupID;
        public bool visible = true;
        public Matrix4 l2w = Matrix4.identity();

        public void setDisplayID(uint id)
        {
            displayID = id;
        }

        public void setPickupID(ushort id)
        {
            pickupID = id;
        }

        public void setVisibility(bool visible)
        {
            this.visible = visible;
        }

        public void setL2W(Matrix4 m)
        {
            l2w = m;
        }
    }

    public class GeometryInstance : SceneInstance
    {
        public GeometryInstance(Geometry geometry, MaterialInstance material)
        {
        }
    }

    public class ModelInstance : SceneInstance
    {
        public string motion;

        public ModelInstance(ModelData model, object option)
        {
        }

        /// <summary>
        /// blendTime is ignored; the name is only recorded.
        /// </summary>
        public void playMotion(string name, float blendTime)
        {
            motion = name;
        }

        public void buildingLightOn(bool on)
        {
        }
    }

    // No simulation: a particle is over as soon as it starts.
    public class ParticleInstance : SceneInstance
    {
        public Vector3 target;

        public ParticleInstance(string path, int maxCount)
        {
        }

        /// <summary>
        /// prewarm is ignored; only the matrix is kept.
        /// </summary>
        public void start(Matrix4 m, float prewarm)
        {
            l2w = m;
        }

        public void setPosture(Matrix4 m)
        {
            l2w = m;
        }

        public void setTarget(Vector3 target)
        {
            this.target = target;
        }

        public bool isEndPlaying()
        {
            return true;
        }
    }

    public class BillboardChar : SceneInstance
    {
        public string motion;

        public BillboardChar(int pixelsPerUnit, bool filter)
        {
        }

        public void setColor(float r, float g, float b, float a)
        {
        }

        public void setBillboardMode(int mode)
        {
        }

        public void addMotion(Guid texture, string name, uint hdiv, uint vdiv, int x, int y)
        {
        }

        public void play(string name)
        {
            motion = name;
        }

        public void setXY(int x, int y)
        {
        }

        public void setScale(float scale)
        {
        }

        public void setScale(float x, float y)
        {
        }
    }
}
