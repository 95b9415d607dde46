// Stand-in for the camera SDK's (FlyCapture2Managed) ManagedImage: a 24-bit BGR pixel buffer and a
// Bitmap showing the same pixels (copied in when the pixels change: Mono's System.Drawing can't
// hold a 24-bit bitmap over outside memory). Convert copies the pixels; it does no colour processing.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public unsafe class ManagedImage : IDisposable
    {
        private IntPtr _buffer;
        private Bitmap _bitmap;
        private bool _bitmapStale;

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

        /// <summary>
        /// The pixels of <see cref="data"/> as a 24-bit bitmap, one object until the size changes;
        /// drawing on it leaves <see cref="data"/> as it is.
        /// </summary>
        public Bitmap bitmap
        {
            get
            {
                if (_buffer == IntPtr.Zero)
                {
                    return null;
                }
                if (_bitmap == null)
                {
                    _bitmap = new Bitmap((int) cols, (int) rows, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
                if (_bitmapStale)
                {
                    var bits = _bitmap.LockBits(new Rectangle(0, 0, (int) cols, (int) rows),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    for (var row = 0; row < rows; row++)
                    {
                        Buffer.MemoryCopy(data + row*stride, (byte*) bits.Scan0 + row*bits.Stride, bits.Stride, cols*3);
                    }
                    _bitmap.UnlockBits(bits);
                    _bitmapStale = false;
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
            _bitmapStale = true;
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
