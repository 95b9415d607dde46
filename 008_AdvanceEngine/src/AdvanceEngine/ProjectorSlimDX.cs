using Common;
using AdvanceEngine.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SlimDX;
using SlimDX.Direct3D9;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AdvanceEngine {
    internal class ProjectorSlimDX: ProjectorForm {
        private Direct3D m_D3D = null; // the direct 3d object used to handle graphics on the device (e.g. monitor)
        private Device m_Device = null; // the actual device that is rendering the graphics (e.g. monitor)
        private Texture m_Texture = null; // the texture currently being displayed

        bool initialized = false;

        bool ignoreExceptions = false;

        bool recovering = false;

        private CustomVertex[] vertices;

        internal override Size size
        {
            get
            {
                return this.form.Size;
            }
            set
            {
                this.form.Size = value;
            }
        }
        double m_Gamma = 1.0F;
        List<DXCache> textureList = new List<DXCache>();

        internal ProjectorSlimDX(string _projectorID) : base(_projectorID) {
            Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(SystemEvents_SessionSwitch);
        }

        void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e) {
            Action reinitDevice = null;
            if (e.Reason == SessionSwitchReason.SessionLock) {
                //ignore results
                ignoreExceptions = true;
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock) {
                //re-read results
                ignoreExceptions = false;
                reinitDevice = () => {
                    for (int i = 0; i < 5; i++) {
                        Thread.Sleep(1000);
                        if (initGraphics()) {
                            this.setImage(this.image);
                            return;
                        }
                    }
                };
                //no need to wait for a result
                Task.Run(reinitDevice);
            }
        }

        internal override bool Connect() {
            if (this.IsConnected())
                return true;

            if (base.Connect() == false)
                return false;

            return initGraphics();
        }

        internal override bool IsConnected() {
            return this.initialized && this.m_Device != null;
        }

        /// <summary>
        /// Used to disconnect from the projector
        /// </summary>
        internal override bool Disconnect() {
            this.hide();
            this.initialized = false;
            Microsoft.Win32.SystemEvents.SessionSwitch -= new Microsoft.Win32.SessionSwitchEventHandler(SystemEvents_SessionSwitch);

            foreach (DXCache cache in this.textureList) {
                cache.tex.Dispose();
            }
            this.textureList.Clear();

            if (this.m_Device != null) {
                if (this.m_Device.VertexDeclaration != null)
                    this.m_Device.VertexDeclaration.Dispose();
                this.m_Device.Dispose();
                this.m_Device = null;
            }
            if (this.m_D3D != null) {
                this.m_D3D.Dispose();
                this.m_D3D = null;
            }

            return true;
        }

        internal bool initGraphics()
        {
            if (EngineHandler.InvokeRequired)
            {
                return EngineHandler.Invoke<bool>(() => {
                    return this.initGraphics();
                });
            }

            Disconnect();
            Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(SystemEvents_SessionSwitch);

            try
            {
                PresentParameters presentParams = new PresentParameters();
                presentParams.Windowed = true; // set the presentation parameters
                presentParams.PresentationInterval = PresentInterval.One; // wait for one vertical retrace
                presentParams.SwapEffect = SwapEffect.Discard; // dont bother letting us call present only when we need it
                presentParams.BackBufferWidth = size.Width; // don't let anything be rendered outside of our render area
                presentParams.BackBufferHeight = size.Height; // ^
                this.m_D3D = new Direct3D(); // import Direct3D object
                this.m_Device = new Device(this.m_D3D, 0, DeviceType.Hardware, this.form.Handle, CreateFlags.SoftwareVertexProcessing, presentParams); // import device object that represents the rendering device (e.g. monitor)
                this.m_Device.Viewport = new SlimDX.Direct3D9.Viewport(0, 0, size.Width, size.Height); // have the view port the size of the window (so we can use coordinates up to the window's size)
                this.SetupVertices();
                this.SetupMaterial(); // set the default material to render with when we render vertices with texture coordinates

                if (Settings.Default.Projectors_ImageCacheSize < 1) {
                    Settings.Default.Projectors_ImageCacheSize = 1;
                    Settings.Default.Save();
                }

                createDefaultTexture();

                this.initialized = true;
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void createDefaultTexture() {
            if (this.textureList.Count != 0) {
                return;
            }
            DXCache cache = new DXCache();
            cache.id = null;
            cache.tex = this.createTexture();
            this.textureList.Add(cache);
        }

        private Texture createTexture() {
            Texture tex = null;

            Bitmap bmp = new Bitmap(this.size.Width, this.size.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb); // create our bitmap using the window's size
            MemoryStream mstream = new MemoryStream(); // create a memory stream
            bmp.Save(mstream, System.Drawing.Imaging.ImageFormat.Bmp); // save our bitmap to that memory stream -- now it has the bitmap as an array of bytes basically (which is what we want to pass to createfromstream() )
            mstream.Seek(0, SeekOrigin.Begin); // so that the texture reads everything from the beginning, seek to the beginning
            tex = Texture.FromStream(
                this.m_Device,
                mstream,
                bmp.Width,
                bmp.Height,
                0,
                Usage.None,
                Format.R8G8B8,
                Pool.Managed,
                Filter.None,
                Filter.None,
                0
                ); // construct a new texture directly from the bitmap stream we have, with default values
            bmp.Dispose();
            return tex;
        }

        private void copyImageToTexture(Image img, Texture tex) {
            using (Surface surf = tex.GetSurfaceLevel(0)) {
                IntPtr hdc = surf.GetDC();
                try {
                    using (Graphics grp = Graphics.FromHdc(hdc)) {
                        grp.DrawImage(img, new Rectangle(0, 0, surf.Description.Width, surf.Description.Height));
                    }
                }
                finally {
                    surf.ReleaseDC(hdc);
                }
            }
        }

        private Texture getTexture(Image image, bool cacheOnly) {
            // Determin if this image has been cached
            if (image.Tag != null) {
                foreach (DXCache cache in this.textureList) {
                    if (!string.IsNullOrEmpty(cache.id) && cache.id.Equals(image.Tag)) {
                        return cache.tex;
                    }
                }
            }

            // We have hit our cache size limit or the image is not cacheable.
            if (this.textureList.Count >= Settings.Default.Projectors_ImageCacheSize || image.Tag == null || string.IsNullOrEmpty((string)image.Tag)) {
                if (!cacheOnly) {
                    this.copyImageToTexture(image, this.textureList[0].tex);
                }
                return this.textureList[0].tex;
            }

            // We have space, so create a new texture of the image.
            DXCache newCache = new DXCache();
            newCache.tex = this.createTexture();
            this.copyImageToTexture(image, newCache.tex);
            newCache.id = (string)image.Tag;
            this.textureList.Add(newCache);

            return newCache.tex;
        }

        internal override void preCache(Image[] imgList) {
            if (this.form.InvokeRequired) {
                this.form.Invoke(new Action<Image[]>(this.preCache), new object[] { imgList });
                return;
            }

            if (!this.initialized || imgList == null) {
                return;
            }

            foreach (Image img in imgList) {
                this.getTexture(img, true);
            }
        }

        internal override void setImage(Image a_Image)
        {
            if (EngineHandler.InvokeRequired)
            {
                EngineHandler.Invoke(() =>
                {
                    this.setImage(a_Image);
                });
                return;
            }

            this.image = a_Image;
            if (!this.initialized || this.image == null) {
                this.hide();
                return;
            }

            this.m_Texture = this.getTexture(this.image, false);
            this.Render();
            this.show();
        }


        internal void Render() { // render frame
            try {
                if (!this.initialized || this.m_Device == null)
                    return;

                this.m_Device.BeginScene(); // begin scene
                if (this.image != null) {
                    this.m_Device.VertexFormat = VertexFormat.None; // set the vertex format to have our position and texture coordinates (unlike when rendering text which gives texture coordinates with our position and our nice color too)
                    this.m_Device.SetTexture(0, this.m_Texture); // set the texture to draw
                    this.m_Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, this.vertices); // render our 2 triangles as a 4 pointed polygon
                }
                this.m_Device.EndScene(); // end the scene
                this.m_Device.Present(); // and present the frame
            }
            catch (Direct3D9Exception ex) {
                if (!ignoreExceptions) {
                    if (ex.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceLost || ex.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceNotReset || ex.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceHung
                    || ex.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceRemoved) {
                        // The image is set again once, so a device that stays lost ends here.
                        if (!this.recovering) {
                            this.recovering = true;
                            try {
                                if (this.initGraphics()) {
                                    this.setImage(this.image);
                                }
                            }
                            finally {
                                this.recovering = false;
                            }
                        }
                    }
                }
            }
        }

        protected void SetupMaterial() {
            this.m_Device.Material = new Material { Diffuse = (Color4)System.Drawing.Color.White, Ambient = (Color4)System.Drawing.Color.White, Specular = (Color4)System.Drawing.Color.White }; // set defualt settings for material
        }


        internal override double gamma
        {
            get
            {
                return this.m_Gamma;
            }
            set
            {
                this.m_Gamma = value;
                Utility.Clamp(0, ref this.m_Gamma, 1);
                this.updateGamma();
            }
        }

        private void updateGamma()
        {
            if (this.vertices == null)
            {
                return;
            }

            double red = (Settings.Default.Projectors_ImageColour.R * this.m_Gamma);
            double grn = (Settings.Default.Projectors_ImageColour.G * this.m_Gamma);
            double blu = (Settings.Default.Projectors_ImageColour.B * this.m_Gamma);

            int color = Color.FromArgb(255, ((int)red) & 0xFF, ((int)grn) & 0xFF, ((int)blu) & 0xFF).ToArgb();

            for (int i = 0; i < this.vertices.Length; i++)
            {
                this.vertices[i].Color = color;
            }

            this.Render();
        }

        /// <summary>
        /// Sets up everything to set multiple triangles to be one whole plane (i.e. screen)
        /// </summary>
        protected void SetupVertices() // setup our plane
        {
            float width = this.size.Width; // get width
            float height = this.size.Height; // get height
            // set the vertex format (and the vertex color stuff) to make it easier for us to talk to the shader, so we can deal with the input more directly (like a model)
            VertexElement[] vertexElements = new VertexElement[] {
                new VertexElement(0, 0, DeclarationType.Float4, // this is just describing our input, so that when we pass that input we pass things in the right order
												DeclarationMethod.Default,
                        DeclarationUsage.PositionTransformed,
												0),

                // Have to use different ones cause of alignment. Argh.
                // Our color
												new VertexElement(0, 16, DeclarationType.Color,
												DeclarationMethod.Default,
                        DeclarationUsage.Color,
												0),

                // Our texture coordinates
												new VertexElement(0, 20, DeclarationType.Float2,
												DeclarationMethod.Default,
                        DeclarationUsage.TextureCoordinate,
												0),

												VertexElement.VertexDeclarationEnd // this is not put in here, so we have to put it in here

                                    };

            this.m_Device.VertexDeclaration = new VertexDeclaration(this.m_Device, vertexElements); // get the vertex format we created with our declaration

            this.vertices = new CustomVertex[4]; // create an array of vertices for our plane (plane as in a 2d surface, e.g. square/rectangle); set up some basic ones that represent it at the base:
            this.vertices[0].Position = new Vector4(0.0f, 0.0f, 0f, 1.0f); // set up the top left point
            this.vertices[0].Tu = 0.0f; // and set the texture coordinates
            this.vertices[0].Tv = 0.0f; // ^
            this.vertices[1].Position = new Vector4(width - 1, 0.0f, 0f, 1.0f); //set up the top right point
            this.vertices[1].Tu = 1.0f; // ^
            this.vertices[1].Tv = 0.0f; // ^
            this.vertices[2].Position = new Vector4(0, height - 1, 0f, 1.0f); // set up the bottom left point
            this.vertices[2].Tu = 0.0f; // ^
            this.vertices[2].Tv = 1.0f; // ^
            this.vertices[3].Position = new Vector4(width - 1, height - 1, 0f, 1.0f); // set up the bottom right point
            this.vertices[3].Tu = 1.0f; // ^
            this.vertices[3].Tv = 1.0f; // ^

            this.updateGamma();
        }

        private class DXCache {
            internal string id;
            internal Texture tex;
        }

        private struct CustomVertex // declare our own vertex structure (with the vertex format we want - stream 0 (position (4 directions), color, with uv texture coordinates)
        {
            internal Vector4 Position;
            internal int Color;
            internal float Tu, Tv;
        }
    }
}
