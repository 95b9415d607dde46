/*
 * The contracts of the add-in pipeline: what crosses between the host-side adapters (003) and the
 * add-in-side adapters (002). The host hands its IHostContract to an add-in through Initialize.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Drawing;
using System.Threading;

namespace Contracts
{
    public interface IHostContract : IContract
    {
        string Name { get; }

        Version Version { get; }
    }

    public interface IAddInContract : IContract
    {
        void Initialize(IHostContract host);
    }

    [AddInContract]
    public interface IFileWriterContract : IAddInContract
    {
        string FileTypeDescription { get; }

        string FileExtension { get; }

        /// <summary>
        /// Name of the memory mapped file the host copies each frame into before AppendFrame.
        /// </summary>
        string BitmapName { get; }

        void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond);

        void AppendFrame(object tag);

        void Close();

        void SetCompressionMode(int mode);
    }

    [AddInContract]
    public interface IFileReaderContract : IAddInContract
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
