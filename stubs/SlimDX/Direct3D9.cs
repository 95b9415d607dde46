// Stand-in for SlimDX's Direct3D9 (a renderer), with the members the projector window calls. A texture
// is a bitmap; drawing a primitive with a texture and presenting paints that bitmap over the device's
// window, tinted by the vertex colour (the projector's brightness).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SlimDX
{
    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Color4
    {
        public float Alpha, Red, Green, Blue;
        public static explicit operator Color4(Color c)
        {
            return new Color4 { Alpha = c.A / 255f, Red = c.R / 255f, Green = c.G / 255f, Blue = c.B / 255f };
        }
    }

    public struct Result
    {
        public int Code;
        public static bool operator ==(Result a, Result b) { return a.Code == b.Code; }
        public static bool operator !=(Result a, Result b) { return a.Code != b.Code; }
        public override bool Equals(object o) { return o is Result && ((Result)o).Code == Code; }
        public override int GetHashCode() { return Code; }
    }
}

namespace SlimDX.Direct3D9
{
    public enum DeviceType { Hardware = 1, Reference = 2 }
    [Flags] public enum CreateFlags { None = 0, SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }
    public enum PresentInterval { Default = 0, One = 1, Immediate = int.MinValue }
    public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }
    [Flags] public enum Usage { None = 0 }
    public enum Format { R8G8B8 = 20, A8R8G8B8 = 21, X8R8G8B8 = 22 }
    public enum Pool { Default = 0, Managed = 1 }
    [Flags] public enum Filter { None = 1, Point = 2, Linear = 3 }
    public enum DeclarationType : byte { Float2 = 1, Float4 = 3, Color = 4, Unused = 17 }
    public enum DeclarationMethod : byte { Default = 0 }
    public enum DeclarationUsage : byte { Position = 0, TextureCoordinate = 5, PositionTransformed = 9, Color = 10 }
    [Flags] public enum VertexFormat { None = 0 }
    public enum PrimitiveType { TriangleList = 4, TriangleStrip = 5 }

    public static class ResultCode
    {
        public static readonly Result DeviceLost = new Result { Code = -2005530520 };
        public static readonly Result DeviceNotReset = new Result { Code = -2005530519 };
        public static readonly Result DeviceHung = new Result { Code = -2005530508 };
        public static readonly Result DeviceRemoved = new Result { Code = -2005530512 };
    }

    public class Direct3D9Exception : Exception
    {
        public Direct3D9Exception(Result code) : base("Direct3D9 error " + code.Code) { ResultCode = code; }
        public Result ResultCode { get; private set; }
    }

    public class PresentParameters
    {
        public bool Windowed;
        public PresentInterval PresentationInterval;
        public SwapEffect SwapEffect;
        public int BackBufferWidth;
        public int BackBufferHeight;
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public Viewport(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public struct Material
    {
        public Color4 Diffuse, Ambient, Specular;
    }

    public struct VertexElement
    {
        public short Stream, Offset;
        public DeclarationType Type;
        public DeclarationMethod Method;
        public DeclarationUsage Usage;
        public byte UsageIndex;
        public VertexElement(short stream, short offset, DeclarationType type, DeclarationMethod method, DeclarationUsage usage, byte usageIndex)
        {
            Stream = stream; Offset = offset; Type = type; Method = method; Usage = usage; UsageIndex = usageIndex;
        }
        public static readonly VertexElement VertexDeclarationEnd = new VertexElement(255, 0, DeclarationType.Unused, DeclarationMethod.Default, DeclarationUsage.Position, 0);
    }

    public class Direct3D : IDisposable
    {
        public void Dispose() { }
    }

    public class VertexDeclaration : IDisposable
    {
        /// <summary>
        /// The elements are ignored and nothing is built, so the declaration set on the Device has
        /// no effect on what is drawn.
        /// </summary>
        public VertexDeclaration(Device device, VertexElement[] elements) { }
        public void Dispose() { }
    }

    public struct SurfaceDescription
    {
        public int Width, Height;
    }

    public class Surface : IDisposable
    {
        private readonly Bitmap bitmap;
        private Graphics graphics;

        internal Surface(Bitmap bitmap) { this.bitmap = bitmap; }

        public SurfaceDescription Description { get { return new SurfaceDescription { Width = bitmap.Width, Height = bitmap.Height }; } }

        /// <summary>A device context that draws into the surface.</summary>
        public IntPtr GetDC()
        {
            graphics = Graphics.FromImage(bitmap);
            return graphics.GetHdc();
        }

        public void ReleaseDC(IntPtr hdc)
        {
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
            graphics = null;
        }

        public void Dispose() { }
    }

    public class Texture : IDisposable
    {
        internal Bitmap bitmap;

        /// <summary>
        /// Only the image, width and height are used. Levels, format, pool, filters and colour key
        /// are ignored, and the result is always one 24-bit RGB bitmap. Direct3D would build the
        /// requested format and mip levels and make colour-key pixels transparent.
        /// </summary>
        public static Texture FromStream(Device device, Stream stream, int width, int height, int levels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            using (var img = Image.FromStream(stream))
            {
                var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (var g = Graphics.FromImage(bmp)) g.DrawImage(img, 0, 0, width, height);
                return new Texture { bitmap = bmp };
            }
        }

        /// <summary>
        /// Every level gives a surface over the same full-size bitmap, unlike Direct3D, where each
        /// level past 0 is a smaller mip level.
        /// </summary>
        public Surface GetSurfaceLevel(int level) { return new Surface(bitmap); }

        public void Dispose()
        {
            if (bitmap != null) bitmap.Dispose();
            bitmap = null;
        }
    }

    public class Device : IDisposable
    {
        private readonly Control window;
        private Texture texture;
        private Texture drawn;
        private Color tint = Color.White;
        private bool inScene;

        /// <summary>
        /// Adapter, device type, flags and present parameters are ignored. Only the window found
        /// from the handle is kept, and a handle with no Windows Forms control behind it throws
        /// DeviceRemoved.
        /// </summary>
        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, PresentParameters presentParameters)
        {
            window = Control.FromHandle(controlHandle);
            if (window == null) throw new Direct3D9Exception(ResultCode.DeviceRemoved);
        }

        public Viewport Viewport { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public Material Material { get; set; }
        public VertexFormat VertexFormat { get; set; }

        public void SetTexture(int sampler, Texture texture) { this.texture = texture; }

        public void BeginScene()
        {
            inScene = true;
            drawn = null;
        }

        /// <summary>Draws the set texture over the viewport, tinted by the first vertex's Color.</summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, int primitiveCount, T[] data) where T : struct
        {
            // Primitive type, count and vertex positions are ignored. The texture later fills the
            // whole client area at Present, not the triangles or the Viewport.
            drawn = texture;
            var color = typeof(T).GetField("Color", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (color != null && data.Length > 0) tint = Color.FromArgb((int)color.GetValue(data[0]));
        }

        public void EndScene() { inScene = false; }

        /// <summary>Shows the scene in the window.</summary>
        public void Present()
        {
            if (window.IsDisposed) throw new Direct3D9Exception(ResultCode.DeviceLost);
            using (var g = window.CreateGraphics())
            {
                g.Clear(Color.Black);
                if (drawn == null || drawn.bitmap == null) return;
                var bounds = new Rectangle(0, 0, window.ClientSize.Width, window.ClientSize.Height);
                if (tint.ToArgb() == Color.White.ToArgb())
                {
                    g.DrawImage(drawn.bitmap, bounds);
                    return;
                }
                var matrix = new ColorMatrix { Matrix00 = tint.R / 255f, Matrix11 = tint.G / 255f, Matrix22 = tint.B / 255f };
                using (var attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    g.DrawImage(drawn.bitmap, bounds,
                        0, 0, drawn.bitmap.Width, drawn.bitmap.Height, GraphicsUnit.Pixel, attributes);
                }
            }
        }

        /// <summary>
        /// Empty, unlike a Direct3D device, which releases its resources on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}
