using System.IO;

using Common;
using PluggableScannerBase;

namespace AdvanceEngine
{
    /// <summary>
    /// Captures one calibration (lens) image of the board on each camera and finds the board's corners in it.
    /// </summary>
    internal class LensScanJob : GenericJob
    {
        readonly AdvanceScanner scanner;
        internal int imageID = -1;
        internal bool result;

        internal LensScanJob(AdvanceScanner _scanner)
        {
            scanner = _scanner;
        }

        public override void Run()
        {
            var id = scanner.NewLensImage();
            var imageNames = scanner.GetLensImageNames(id);
            var pointsNames = scanner.GetLensPointsNames(id);

            result = scanner.LensCapture(imageNames);
            // the board must be seen by camera 1 and by camera 2 (or in the projector image); the texture image is optional
            for (var i = 0; i < imageNames.Count && result; i++)
            {
                if (i == 2 && !File.Exists(imageNames[i])) continue;
                result = Calibration.FindCorners(imageNames[i], scanner.boardWidth, scanner.boardHeight, pointsNames[i]);
            }

            if (result)
                imageID = id;
            else
                scanner.DeleteLensImage(id);

            EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.Image, scanner.scannerID);
        }
    }
}
