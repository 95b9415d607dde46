/*
 * The host side views of the pipeline: what the main program (010) holds its writers and readers
 * as, whether they are add-ins reached through the host-side adapters (003) or its own classes.
 * A writer takes whole bitmaps; the adapter hands their pixels on to the add-in.
 */
using System;
using System.Drawing;
using System.Threading;

namespace HostViews
{
    public interface IHost
    {
        string Name { get; }

        Version Version { get; }
    }

    public interface IAddIn : IDisposable
    {
        void Initialize(IHost host);
    }

    public interface IFileWriterAddIn : IAddIn
    {
        string FileTypeDescription { get; }

        string FileExtension { get; }

        void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond);

        void AppendFrame(Bitmap frame);

        void Close();

        void SetCompressionMode(int mode);
    }

    public interface IFileReaderAddIn : IAddIn
    {
        string FileTypeDescription { get; }

        string FileExtension { get; }

        void Open(string source, int leftOffset, int sprocketTopDistance, int sprocketHorizontalCenter, int sprocketVerticalTop,
                  int width, int height, Color threshold, bool stabilization, bool autoExposure);

        void PauseCapture(bool pause);

        void AdjustSprocketTopDistance(int adjustment);

        void AdjustSprocketHorizontalCenter(int adjustment);

        void SetGammaInformation(double cameraGamma, double shadowGamma, double finalGamma, int shadowRangeEnd);

        void SetExposureLevel(double level);

        void SetGainLevel(double gain);

        Bitmap ReadFrame(CancellationTokenSource tokenSource);

        void Close();
    }

    /// <summary>
    /// The compression mode handed to IFileWriterAddIn.SetCompressionMode; the film writer takes 1
    /// as uncompressed.
    /// </summary>
    public enum CompressionMode
    {
        LZW = 0,
        Uncompressed = 1
    }
}
