/*
 * Creates, copies and draws on GDI+ bitmaps, and turns them into one bit per pixel black and white
 * images. New white 24-bit bitmaps from getEmptyWhiteBitmap are the canvas for copyBitmap. The two
 * text methods split a target rectangle into equal columns, one per string, and log each drawing
 * step through EventManager. convertToFormat1bppIndexed reads the source's locked pixel memory and
 * sets bits through SetIndexedPixel. Every returned bitmap belongs to the caller, who must dispose
 * it, for example with freeBitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Maintenance;
using System.Runtime.InteropServices;

namespace PriroRio
{
    public static class BitmapHelper
    {

        /// <summary>
        /// Gibt das Grafikobjekt frei und entfernt die Speicherstelle des Objektes
        /// </summary>
        /// <param name="bmpBitmapToFree">
        /// Grafikobjekt, welches freigegeben werden soll.
        /// </param>
        public static void freeBitmap(Bitmap bmpBitmapToFree)
        {
            if (null != bmpBitmapToFree)
            {
                bmpBitmapToFree.Dispose();
                // A null argument is ignored. This assignment clears only the local parameter, so
                // the caller's variable still refers to the now disposed bitmap and must not be
                // used afterwards.
                bmpBitmapToFree = null;
            }
        }



        /// <summary>
        /// Builds a 24-bit RGB bitmap without alpha, so every pixel is opaque, stores the given dpi
        /// only as metadata and fills it with white. A width or height of zero or less makes the
        /// Bitmap constructor throw.
        /// </summary>
        public static Bitmap getEmptyWhiteBitmap(int intMaxWidth, int intMaxHeight, float fltHorizontalResolutionDpi, float fltVerticalResolutionDpi)
        {
            Bitmap newBitmap = new Bitmap(intMaxWidth, intMaxHeight, PixelFormat.Format24bppRgb); // Create a bitmap

            newBitmap.SetResolution(fltHorizontalResolutionDpi, fltVerticalResolutionDpi);

            using (Graphics g = Graphics.FromImage(newBitmap)) // get the drawing controls of the target bitmap
            {
                g.Clear(System.Drawing.Color.White);
                g.Flush();
            }

            return newBitmap;
        } // public static Bitmap getEmptyWhiteBitmap(int intMaxWidth, int intMaxHeight, float fltHorizontalResolutionDpi, float fltVerticalResolutionDpi)


        public static Bitmap copyBitmap(Bitmap bmpOriginal, float fltResolution)
        {
            // The copy takes the size of the original and the given resolution in both axes, and
            // its pixels one for one whatever the original's resolution. The original itself is
            // neither changed nor disposed.
            Bitmap newBitmap = getEmptyWhiteBitmap(bmpOriginal.Width, bmpOriginal.Height, fltResolution, fltResolution);

            using (Graphics g = Graphics.FromImage(newBitmap)) // get the drawing controls of the target bitmap
            {
                // The target was cleared white and has no alpha channel, so transparent or half
                // transparent parts of the original come out blended onto white.
                g.DrawImage(bmpOriginal, new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height));
            }

            return newBitmap;
        } // public static Bitmap copyBitmap(Bitmap bmpOriginal, float fltResolution)


        /// <summary>
        /// Draws each string in black into its own column of rctArea, left to right in array order,
        /// and can outline each column. Every string is logged as an INFO event in intEventGroup
        /// before it is drawn, and an empty array draws nothing.
        /// </summary>
        public static void drawStringToBitmap(Bitmap bmpDestination, Rectangle rctArea, string[] strStringList, StringFormat stfTextFormatter, Font fntFont, uint intEventGroup, bool bolShowRectangle = false)
        {
            using (Graphics grpImage = Graphics.FromImage(bmpDestination))
            {
                grpImage.SmoothingMode = SmoothingMode.AntiAlias;
                grpImage.PixelOffsetMode = PixelOffsetMode.HighQuality;

                for (int stringCounter = 0; stringCounter < strStringList.Length; stringCounter++)
                {
                    // Column width comes from integer division: a 100 pixel wide area with three
                    // strings gives columns 33 wide at X offsets 0, 33 and 66, leaving the
                    // rightmost pixel unused. The division happens only inside the loop, so an
                    // empty array never divides by zero.
                    RectangleF rctDrawArea = new RectangleF(rctArea.Location.X + (rctArea.Size.Width / strStringList.Length) * stringCounter,
                                                            rctArea.Location.Y,
                                                            rctArea.Size.Width / strStringList.Length,
                                                            rctArea.Size.Height);

                    EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO,
                                                                                  intEventGroup,
                                                                                  "Drawing string '" + strStringList[stringCounter] + "' to rectangle " + rctDrawArea.ToString()));

                    grpImage.DrawString(strStringList[stringCounter], fntFont, Brushes.Black, rctDrawArea, stfTextFormatter);

                    if (true == bolShowRectangle)
                    {
                        grpImage.DrawRectangle(Pens.Black, rctDrawArea.X, rctDrawArea.Y, rctDrawArea.Width, rctDrawArea.Height);
                    }
                }

                grpImage.Flush();
            } // using (Graphics grpImage = Graphics.FromImage(bmpDestination))
        } // public static void drawStringToBitmap(Bitmap bmpDestination, Rectangle rctArea, string[] strStringList, StringFormat stfTextFormatter, Font fntFont, uint intEventGroup, bool bolShowRectangle = false)


        /// <summary>
        /// Uses the same column layout and logging as drawStringToBitmap, but draws each string
        /// upside down within its column, so the first string still lands in the leftmost column.
        /// </summary>
        public static void draw180DegreesRotatedStringToBitmap(Bitmap bmpDestination, Rectangle rctArea, string[] strStringList, StringFormat stfTextFormatter, Font fntFont, uint intEventGroup, bool bolShowRectangle = false)
        {
            using (Graphics grpImage = Graphics.FromImage(bmpDestination))
            {
                grpImage.SmoothingMode = SmoothingMode.AntiAlias;
                grpImage.PixelOffsetMode = PixelOffsetMode.HighQuality;

                for (int stringCounter = 0; stringCounter < strStringList.Length; stringCounter++)
                {
                    RectangleF rctDrawArea = new RectangleF(rctArea.Location.X + (rctArea.Size.Width / strStringList.Length) * stringCounter,
                                                            rctArea.Location.Y,
                                                            rctArea.Size.Width / strStringList.Length,
                                                            rctArea.Size.Height);
                    // Text is drawn in local coordinates that start at the origin, and the
                    // transforms below move that origin onto the column.
                    RectangleF rctDrawAreaLocal = new RectangleF(new PointF(0.0f, 0.0f), rctDrawArea.Size);

                    EventManager.Instance.addEntry(EventDataProvider.getEventData(EventType.INFO,
                                                                                  intEventGroup,
                                                                                  "Drawing rotatet (180°) string '" + strStringList[stringCounter] + "' to rectangle " + rctDrawArea.ToString()));
                    // Translating to the column's bottom right corner and then rotating by 180
                    // degrees maps the local rectangle onto the column: for a column at (10, 20)
                    // sized 30 by 40, local (0, 0) lands at (40, 60) and local (30, 40) lands at
                    // (10, 20).
                    grpImage.TranslateTransform(rctDrawArea.Location.X + rctDrawArea.Width, rctDrawArea.Location.Y + rctDrawArea.Height);
                    grpImage.RotateTransform(180);
                    grpImage.DrawString(strStringList[stringCounter], fntFont, Brushes.Black, rctDrawAreaLocal, stfTextFormatter);

                    if (true == bolShowRectangle)
                    {
                        grpImage.DrawRectangle(Pens.Black, rctDrawAreaLocal.X, rctDrawAreaLocal.Y, rctDrawAreaLocal.Width, rctDrawAreaLocal.Height);
                    }

                    // Transforms accumulate on the Graphics object, so without this reset the next
                    // column would be translated inside the already rotated frame and drawn in the
                    // wrong place.
                    grpImage.ResetTransform();
                }

                grpImage.Flush();
            } // using (Graphics grpImage = Graphics.FromImage(bmpDestination))
        } // public static void draw180DegreesRotatedStringToBitmap(Bitmap bmpDestination, Rectangle rctArea, string[] strStringList, StringFormat stfTextFormatter, Font fntFont, uint intEventGroup, bool bolShowRectangle = false)


        /// <summary>
        /// Thresholds every pixel of bmpImage by brightness into a new 1bpp image of the same size
        /// and resolution. Both bitmaps stay locked during the scan and are unlocked before
        /// returning, and bmpImage is not modified.
        /// </summary>
        public static Bitmap convertToFormat1bppIndexed(Bitmap bmpImage)
        {
            // Lock the bitmap's bits.  
            BitmapData bmd = bmpImage.LockBits(new Rectangle(0, 0, bmpImage.Width, bmpImage.Height), ImageLockMode.ReadOnly, bmpImage.PixelFormat);

            // Create new 1bpp indexed bitmap.
            Bitmap new1bppIndexedImage = new Bitmap(bmpImage.Width, bmpImage.Height, PixelFormat.Format1bppIndexed);
            new1bppIndexedImage.SetResolution(bmpImage.HorizontalResolution, bmpImage.VerticalResolution);

            BitmapData bmd1bpp = new1bppIndexedImage.LockBits(new Rectangle(0, 0, new1bppIndexedImage.Width, new1bppIndexedImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);

            // Calculate color offset
            int intImageBytesPerPixel = 3;
            int offset;


            // Maps the source format to its byte width, which is needed to step through a row; 16,
            // 24, 32, 48 and 64 bit formats are covered.
            switch (bmpImage.PixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format16bppGrayScale:
                    {
                        intImageBytesPerPixel = 2;
                        break;
                    }
                case PixelFormat.Format24bppRgb:
                    {
                        intImageBytesPerPixel = 3;
                        break;
                    }
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                    {
                        intImageBytesPerPixel = 4;
                        break;
                    }
                case PixelFormat.Format48bppRgb:
                    {
                        intImageBytesPerPixel = 6;
                        break;
                    }
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                    {
                        intImageBytesPerPixel = 8;
                        break;
                    }
                default:
                    {
                        // Both locks are released and the unfinished target is disposed before
                        // throwing, so an unsupported format, such as an indexed one, leaves
                        // bmpImage usable.
                        new1bppIndexedImage.UnlockBits(bmd1bpp);
                        new1bppIndexedImage.Dispose();
                        bmpImage.UnlockBits(bmd);
                        throw new Exception("Unsupported picture format. The format '" + bmpImage.PixelFormat.ToString() + "' is not supported.");
                    }
            }


            for (int y = 0; y < bmpImage.Height; y++)
            {
                for (int x = 0; x < bmpImage.Width; x++)
                {
                    // Each row starts at a multiple of Stride, which can include padding, not at
                    // Width times bytes per pixel: with a stride of 300 and 3 bytes per pixel,
                    // pixel (5, 2) starts at 600 + 15 = 615.
                    offset = y * bmd.Stride + x * intImageBytesPerPixel;

                    // Bytes at offset + 2, + 1 and + 0 are read as red, green and blue, and any
                    // further bytes of the pixel are ignored.
                    Color c = Color.FromArgb(Marshal.ReadByte(bmd.Scan0, offset + 2),
                                             Marshal.ReadByte(bmd.Scan0, offset + 1),
                                             Marshal.ReadByte(bmd.Scan0, offset));

                    // GetBrightness returns (max + min) / 2 of the channels, scaled to 0..1. Pure
                    // red (255, 0, 0) gives exactly 0.5 and is not set, while light grey (200,
                    // 200, 200) gives about 0.78 and is set. Only bright pixels are written; the
                    // rest keep the bit the new bitmap started with.
                    if (c.GetBrightness() > 0.5f)
                    {
                        SetIndexedPixel(x, y, bmd1bpp, true);
                    }
                }
            }

            new1bppIndexedImage.UnlockBits(bmd1bpp);
            bmpImage.UnlockBits(bmd);

            return new1bppIndexedImage;
        }

        /// <summary>
        /// Sets or clears the bit for pixel (intX, intY) in locked 1bpp data, where each byte holds
        /// eight pixels with the leftmost in the highest bit. For intX = 10 the byte is 10 &gt;&gt;
        /// 3 = 1 in the row and the mask is 0x80 &gt;&gt; 2 = 0x20. The byte is read, changed and
        /// written back so its other seven pixels keep their values. The data must be locked with
        /// write access and the coordinates must lie inside the image.
        /// </summary>
        private static void SetIndexedPixel(int intX, int intY, BitmapData bmd1bppImageAttribute, bool bolBrigthPixel)
        {
            int offset = intY * bmd1bppImageAttribute.Stride + (intX >> 3);
            byte c = Marshal.ReadByte(bmd1bppImageAttribute.Scan0, offset);
            byte mask = (byte)(0x80 >> (intX & 0x7));

            if (bolBrigthPixel)
                c |= mask;
            else
                c &= (byte)(mask ^ 0xFF);

            Marshal.WriteByte(bmd1bppImageAttribute.Scan0, offset, c);
        }

    } // public static class BitmapHelper
} // namespace PriroRio
