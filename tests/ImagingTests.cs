/*
 * Checks the Imaging extension methods on System.Drawing bitmaps, using solid or two-tone images
 * whose expected pixels can be worked out by hand. Covered are colour and gamma adjustment,
 * mirroring, sharpening, equalization, the resize and crop family, and sprocket-hole detection.
 * Solid makes a 24-bit bitmap, Fill paints a rectangle and returns the same bitmap so calls can
 * nest, and AssertPixel compares each channel within a tolerance.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Imaging;
using Xunit;

namespace RetroScan.Tests
{
    public class ImagingTests
    {
        static Bitmap Solid(int width, int height, Color color)
        {
            // The format is 24 bits per pixel, so odd widths leave padding at the end of each row,
            // as the flip test relies on.
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(color);
            return bitmap;
        }

        static Bitmap Fill(Bitmap bitmap, Color color, int x, int y, int width, int height)
        {
            using (var g = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(color)) g.FillRectangle(brush, x, y, width, height);
            return bitmap;
        }

        static void AssertPixel(Bitmap bitmap, int x, int y, int r, int g, int b, int tolerance = 0)
        {
            var p = bitmap.GetPixel(x, y);
            Assert.True(Math.Abs(p.R - r) <= tolerance && Math.Abs(p.G - g) <= tolerance && Math.Abs(p.B - b) <= tolerance,
                $"pixel ({x},{y}) is {p.R},{p.G},{p.B}, expected {r},{g},{b}");
        }

        [Fact]
        public void ColorAdjustNegatesThenAddsSaturating()
        {
            using (var bitmap = Solid(3, 2, Color.FromArgb(30, 100, 250)))
            {
                // Negation comes first, then the offsets with clamping. (30,100,250) negates to
                // (225,155,5), and adding (10,-40,40) gives (235,115,45).
                bitmap.ColorAdjust(10, -40, 40, true);
                AssertPixel(bitmap, 2, 1, 235, 115, 45);
            }
            using (var bitmap = Solid(3, 2, Color.FromArgb(250, 20, 100)))
            {
                // Without negation, 250+10 clamps to 255, 20-40 clamps to 0 and 100 stays.
                bitmap.ColorAdjust(10, -40, 0, false);
                AssertPixel(bitmap, 0, 0, 255, 0, 100);
                // An offset of 41 is refused, while 40 was accepted above.
                Assert.Throws<ArgumentException>(() => bitmap.ColorAdjust(41, 0, 0, false));
            }
        }

        [Fact]
        public void HorizontalFlipMirrorsEachRowInPlace()
        {
            // Width 3 gives padded rows (stride 12), so the flip must keep to each row's pixels.
            using (var bitmap = Solid(3, 2, Color.Black))
            {
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.SetPixel(1, 0, Color.Lime);
                bitmap.SetPixel(2, 0, Color.Blue);
                bitmap.SetPixel(0, 1, Color.White);
                bitmap.HorizontalFlip();
                AssertPixel(bitmap, 0, 0, 0, 0, 255);
                AssertPixel(bitmap, 1, 0, 0, 255, 0);
                AssertPixel(bitmap, 2, 0, 255, 0, 0);
                // Row 1 had white only at x 0. After the flip it sits at x 2 and x 0 is black, so
                // each row is mirrored only within itself.
                AssertPixel(bitmap, 2, 1, 255, 255, 255);
                AssertPixel(bitmap, 0, 1, 0, 0, 0);
            }
        }

        [Fact]
        public void GammaAdjustRaisesToThePower()
        {
            using (var bitmap = Solid(4, 4, Color.FromArgb(64, 64, 64)))
            {
                // Channels are raised to the given power on a 0–1 scale: 64/255 ≈ 0.251, its
                // square root ≈ 0.501, times 255 ≈ 127.7, which is 128 within 1.
                bitmap.GammaAdjust(0.5);
                AssertPixel(bitmap, 3, 3, 128, 128, 128, 1);
                // A gamma of zero is refused.
                Assert.Throws<ArgumentException>(() => bitmap.GammaAdjust(0.0));
            }
        }

        [Fact]
        public void SharpenPushesAnEdgeApartAndLeavesFlatAreas()
        {
            // Gray 100 fills x 0–19 and gray 150 fills x 20–39, a single vertical edge.
            using (var bitmap = Fill(Solid(40, 10, Color.FromArgb(100, 100, 100)), Color.FromArgb(150, 150, 150), 20, 0, 20, 10))
            {
                bitmap.Sharpen(2.0);
                // Sharpening darkens the dark side of the edge below 100 and brightens the bright
                // side above 150. Pixels at the far ends (x 0 and x 39) keep their values.
                Assert.True(bitmap.GetPixel(19, 5).R < 100);
                Assert.True(bitmap.GetPixel(20, 5).R > 150);
                AssertPixel(bitmap, 0, 5, 100, 100, 100);
                AssertPixel(bitmap, 39, 5, 150, 150, 150);
            }
            // SmartSharpen works on the lightness channel, which must be written back.
            using (var bitmap = Fill(Solid(40, 10, Color.FromArgb(100, 100, 100)), Color.FromArgb(150, 150, 150), 20, 0, 20, 10))
            {
                // The smart variant must give a stronger push than the thresholds above: below 95
                // and above 155.
                bitmap.SmartSharpen(2.0);
                Assert.True(bitmap.GetPixel(19, 5).R < 95);
                Assert.True(bitmap.GetPixel(20, 5).R > 155);
            }
        }

        [Fact]
        public void EqualizeSpreadsLightness()
        {
            using (var bitmap = Solid(16, 4, Color.Black))
            {
                // Sixteen one-pixel columns with lightness 100 to 115. Equalization must stretch
                // them close to 0 and 255.
                for (int x = 0; x < 16; ++x) Fill(bitmap, Color.FromArgb(100 + x, 100 + x, 100 + x), x, 0, 1, 4);
                bitmap.Equalize();
                Assert.True(bitmap.GetPixel(0, 0).R < 20);
                Assert.True(bitmap.GetPixel(15, 0).R > 235);
            }
        }

        [Fact]
        public void ResizeFamilyKeepsTargetSizeLetterboxAndCrop()
        {
            // 200x100 into 100x100: the letterboxed picture is 100x50 at y 25, black above and below.
            using (var source = Solid(200, 100, Color.White))
            using (var alternate = source.ResizeBitmapAlternate(100, 100, 1))
            using (var opencv = source.ResizeBitmap(100, 100, 1))
            {
                foreach (var resized in new[] { alternate, opencv })
                {
                    Assert.Equal(new Size(100, 100), resized.Size);
                    AssertPixel(resized, 50, 10, 0, 0, 0);
                    AssertPixel(resized, 50, 90, 0, 0, 0);
                    AssertPixel(resized, 50, 50, 255, 255, 255, 2);
                }
            }

            // Red left columns and blue top rows: the crops must cut them away.
            using (var source = Fill(Fill(Solid(200, 100, Color.White), Color.Red, 0, 0, 10, 100), Color.Blue, 0, 0, 200, 8))
            using (var cropped = source.CropAndResize(100, 100, 1, 10, 0))
            using (var noBorders = source.ResizeBitmapAlternateNoBorders(100, 100, 1))
            using (var noBordersCrop = source.ResizeBitmapAlternateNoBordersCrop(100, 100, 1, 20, 20))
            {
                Assert.Equal(new Size(100, 100), cropped.Size);
                AssertPixel(cropped, 50, 10, 0, 0, 0);
                AssertPixel(cropped, 1, 60, 255, 255, 255, 2);

                // No borders: the centre 100x100 of the source fills the whole target.
                Assert.Equal(new Size(100, 100), noBorders.Size);
                // With no borders, the source is scaled to height 100 and its middle 100 columns
                // (50–149) are kept. Blue stays at the top and white at the bottom left, since the
                // red columns 0–9 fall outside.
                AssertPixel(noBorders, 50, 0, 0, 0, 255, 2);
                AssertPixel(noBorders, 0, 99, 255, 255, 255, 2);

                Assert.Equal(new Size(100, 100), noBordersCrop.Size);
                // With 20-pixel crops, the 8 blue rows are gone, so the top row is white.
                AssertPixel(noBordersCrop, 50, 0, 255, 255, 255, 2);
            }
        }

        [Fact]
        public void FindSprocketFindsOnlyARightSizedHoleOnTheRight()
        {
            // A 150x190 white hole at x 1020, near the right edge of a 1200x300 black frame.
            using (var frame = Fill(Solid(1200, 300, Color.Black), Color.White, 1020, 50, 150, 190))
            {
                var hole = frame.FindSprocket();
                Assert.InRange(hole.X, 1018, 1022);
                Assert.InRange(hole.Y, 48, 52);
                Assert.InRange(hole.Width, 146, 152);
                Assert.InRange(hole.Height, 186, 192);
                // The match is outlined in the frame itself.
                AssertPixel(frame, hole.X, hole.Y + hole.Height / 2, 50, 140, 200);
            }
            using (var leftHole = Fill(Solid(1200, 300, Color.Black), Color.White, 500, 50, 150, 190))
            using (var narrowHole = Fill(Solid(1200, 300, Color.Black), Color.White, 1020, 50, 100, 190))
            {
                // A hole of the right size but at x 500, and a hole on the right that is only 100
                // wide, both give Rectangle.Empty.
                Assert.Equal(Rectangle.Empty, leftHole.FindSprocket());
                Assert.Equal(Rectangle.Empty, narrowHole.FindSprocket());
            }
        }
    }
}
