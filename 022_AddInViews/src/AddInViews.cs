/*
 * The add-in side views of the pipeline: what the add-ins (001, 005, 012, 015, 019, 020) implement.
 * A writer gets each frame's pixels through the memory mapped file named BitmapName and only the
 * frame's tag through AppendFrame.
 */
using System;
using System.AddIn.Pipeline;
using System.Drawing;
using System.Threading;

namespace AddInViews
{
    public interface IHost
    {
        string Name { get; }

        Version Version { get; }
    }

    /// <summary>
    /// Unlike IAddInContract, this view derives from IDisposable, so every add-in must implement
    /// Dispose.
    /// </summary>
    public interface IAddIn : IDisposable
    {
        void Initialize(IHost host);
    }

    /// <summary>
    /// AddInBase marks this interface as an add-in side view for the System.AddIn pipeline. Its
    /// members match IFileWriterContract one for one.
    /// </summary>
    [AddInBase]
    public interface IFileWriterAddIn : IAddIn
    {
        string FileTypeDescription { get; }

        string FileExtension { get; }

        string BitmapName { get; }

        void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond);

        /// <summary>
        /// Only a tag object crosses here. The host-side view's AppendFrame takes a whole Bitmap
        /// instead.
        /// </summary>
        void AppendFrame(object tag);

        void Close();

        void SetCompressionMode(int mode);
    }

    /// <summary>
    /// Matches IFileReaderContract member for member. Unlike the writer, ReadFrame returns the
    /// Bitmap directly.
    /// </summary>
    [AddInBase]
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
}
