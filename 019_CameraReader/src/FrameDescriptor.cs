/*
 * Records where a film frame and sprocket corner sit within a captured video image, and tells
 * whether the frame is worth evaluating.
 */
using System;
using System.Linq;
using System.Drawing;

namespace CameraReader
{
    class FrameDescriptor
    {
        public Rectangle VideoFrame;
        public Rectangle FilmFrame;
        public Point SprocketCorner;

        /// <summary>
        /// Controls whether we should bother evaluating a frame.
        /// 
        ///  Ensures the film frame is contained within the video frame.
        /// </summary>
        public bool IsFrameUsable
        {
            get
            {
                // Edges may touch: with video (0,0,640,480) and film (10,10,600,460), the film
                // ends at 610 and 470, so it is usable. A rectangle whose four values are all zero
                // never is.
                return (!FilmFrame.IsEmpty && !VideoFrame.IsEmpty && VideoFrame.Contains(FilmFrame));
            }
        }

        public FrameDescriptor()
        {
            // Starting empty keeps IsFrameUsable false until both rectangles are assigned.
            VideoFrame = System.Drawing.Rectangle.Empty;
            FilmFrame = System.Drawing.Rectangle.Empty;
            SprocketCorner = System.Drawing.Point.Empty;

        }
    }
}
