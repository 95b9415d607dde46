/*
 * Holds one frame's camera area, film area and sprocket corner, each empty until set.
 */
using System;
using System.Linq;
using Common;
using System.Drawing;

namespace TriggeredCamera
{
    class FrameDescriptor
    {
        public System.Drawing.Rectangle VideoFrame;
        public System.Drawing.Rectangle FilmFrame;
        public System.Drawing.Point SprocketCorner;
        /// <summary>
        /// Contains accepts a film frame touching the image edges, and IsEmpty is true only for an
        /// all-zero rectangle.
        /// </summary>
        public bool IsFrameUsable { get { return !FilmFrame.IsEmpty && !VideoFrame.IsEmpty && VideoFrame.Contains(FilmFrame);}}

        public FrameDescriptor()
        {
            VideoFrame = Rectangle.Empty;
            FilmFrame = Rectangle.Empty;
            SprocketCorner = Point.Empty;
        }
    }
}
