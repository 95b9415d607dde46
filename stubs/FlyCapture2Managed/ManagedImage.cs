// Stand-in for the camera SDK's (FlyCapture2Managed) ManagedImage: a 24-bit BGR pixel buffer with a
// Bitmap over the same memory. Convert copies the pixels; it does no colour processing of its own.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public unsafe class ManagedImage : IDisposable
    {
        private IntPtr _buffer;
        private Bitmap _bitmap;

        public ManagedImage()
        {
        }

        public ManagedImage(ManagedImage image)
        {
            image.Convert(image.pixelFormat, this);
        }

        public static ColorProcessingAlgorithm defaultColorProcessingAlgorithm { get; set; }

        public uint cols { get; private set; }
        public uint rows { get; private set; }
        public uint stride { get; private set; }
        public uint bitsPerPixel { get; private set; }
        public PixelFormat pixelFormat { get; private set; }
        public ImageMetadata imageMetadata { get; internal set; }

        public byte* data
        {
            get { return (byte*) _buffer; }
        }

        /// <summary>The same pixels as <see cref="data"/>, as a 24-bit bitmap kept until the size changes.</summary>
        public Bitmap bitmap
        {
            get
            {
                if (_bitmap == null && _buffer != IntPtr.Zero)
                {
                    _bitmap = new Bitmap((int) cols, (int) rows, (int) stride,
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb, _buffer);
                }
                return _bitmap;
            }
        }

        public void Convert(PixelFormat format, ManagedImage destination)
        {
            destination.SetPixels(cols, rows, stride, format, data);
            destination.imageMetadata = imageMetadata;
        }

        /// <summary>Copies rows × stride bytes of 24-bit BGR pixels into this image.</summary>
        internal void SetPixels(uint width, uint height, uint rowBytes, PixelFormat format, byte* source)
        {
            if (width != cols || height != rows || rowBytes != stride)
            {
                Release();
                cols = width;
                rows = height;
                stride = rowBytes;
                bitsPerPixel = 24;
                _buffer = Marshal.AllocHGlobal((int) (rowBytes*height));
            }
            pixelFormat = format;
            Buffer.MemoryCopy(source, (void*) _buffer, rowBytes*height, rowBytes*height);
        }

        private void Release()
        {
            if (_bitmap != null)
            {
                _bitmap.Dispose();
                _bitmap = null;
            }
            if (_buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_buffer);
                _buffer = IntPtr.Zero;
            }
            cols = rows = stride = 0;
        }

        public void Dispose()
        {
            Release();
        }
    }
}
