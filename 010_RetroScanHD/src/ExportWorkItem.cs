namespace RetroScanHD
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>Describes one export: what is exported, and how.</summary>
    public class ExportWorkItem
    {
        /// <summary>Initializes a new, empty export description.</summary>
        public ExportWorkItem()
        {
            this.InputFiles = new string[0];
        }

        /// <summary>Initializes a copy of an export description for one of its films.</summary>
        /// <param name="other">The export description to copy.</param>
        /// <param name="oneFile">The .film file this copy exports.</param>
        public ExportWorkItem(ExportWorkItem other, string oneFile)
        {
            this.IsMovie = other.IsMovie;
            this.ShutdownWhenDone = other.ShutdownWhenDone;
            this.AspectRatio = other.AspectRatio;
            this.FrameRate = other.FrameRate;
            this.Size = other.Size;
            this.TotalFrames = other.TotalFrames;
            this.AlbumTitle = other.AlbumTitle;
            this.CropWidth = other.CropWidth;
            this.CropHeight = other.CropHeight;
            this.InputFiles = new[] { oneFile };
        }

        /// <summary>Gets or sets a value indicating whether a movie (rather than an image archive) is written.</summary>
        public bool IsMovie { get; set; }

        /// <summary>Gets or sets a value indicating whether the computer shuts down after the export.</summary>
        public bool ShutdownWhenDone { get; set; }

        /// <summary>Gets or sets the pixel aspect ratio of the output.</summary>
        public double AspectRatio { get; set; }

        /// <summary>Gets or sets the output frame rate in frames per second.</summary>
        public double FrameRate { get; set; }

        /// <summary>Gets or sets the output frame size.</summary>
        public Size Size { get; set; }

        /// <summary>Gets or sets the number of frames of all the films exported.</summary>
        public int TotalFrames { get; set; }

        /// <summary>Gets or sets the title of the album the films belong to.</summary>
        public string AlbumTitle { get; set; }

        /// <summary>Gets or sets the .film files to export.</summary>
        public IEnumerable<string> InputFiles { get; set; }

        /// <summary>Gets or sets the width cropped from the frames before resizing.</summary>
        public int CropWidth { get; set; }

        /// <summary>Gets or sets the height cropped from the frames before resizing.</summary>
        public int CropHeight { get; set; }
    }
}
