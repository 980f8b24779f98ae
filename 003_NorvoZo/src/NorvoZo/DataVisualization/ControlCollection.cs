/*
 * Tracks the chart or barcode objects that a native control holds, keyed by the integer position
 * the control reports for each one. ᜀ(ObteZoCore, ᜀ.ᝡ) must set the control and its context before
 * anything else, because insertion, Clear and enumeration all call into internalControl. Insertion
 * registers a ᜂ.ᝎ wrapper in the dictionary, while Clear and the enumerator walk the native
 * control's own object list with FIND_NEXT_OBJECT. The remaining internal methods answer native
 * requests by position: three ways to paint into an HDC, serializing into or restoring from a
 * header-plus-body memory block, and exporting an image. The serialized stream is cached per
 * position, so a size query followed by a copy for the same position builds it only once.
 */
namespace NorvoZo.DataVisualization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides internal objects used by the DataVisualization classes.
    /// </summary>
    public abstract class ControlCollection : System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// First header field written by CreateBackupStream; the restore path reads past it without
        /// checking it.
        /// </summary>
        private const int START_CODE = 100;
        /// <summary>
        /// The header holds four 32-bit integers: start code, header length, body size and a zero,
        /// so the body size sits at byte offset 8.
        /// </summary>
        private const int STORE_HEADERSIZE = 16;
        /// <summary>
        /// Command codes passed to internalControl.ᜀ; for FIND_NEXT_OBJECT the third argument is
        /// the position to search after, and a result of 0 means no further object.
        /// </summary>
        private const int FIND_NEXT_OBJECT = 1239;
        private const int REMOVE_OBJECT = 1237;

        /// <summary>
        /// Fixed at construction; the enumerator switches on it to decide which frame type to
        /// return.
        /// </summary>
        private ᜀ.ᝂ type;
        /// <summary>
        /// Derived from type in the constructor and passed to FIND_NEXT_OBJECT so searches only
        /// match this collection's kind.
        /// </summary>
        private ᜀ.ᝃ objID;
        internal ObteZoCore internalControl;
        internal ᜀ.ᝡ internalTX;
        /// <summary>
        /// Maps native position to wrapper; the callback methods index it directly and throw
        /// KeyNotFoundException for unknown positions, which their catch blocks absorb.
        /// </summary>
        internal Dictionary<int, ᜂ.ᝎ> dictionary = new Dictionary<int,ᜂ.ᝎ>();
        /// <summary>
        /// pictureObjID and pictureMemoryStream form a one-entry cache filled by
        /// PreparePictureStream; position 0 marks it empty.
        /// </summary>
        private int pictureObjID;
        private MemoryStream pictureMemoryStream;

        internal ControlCollection(ᜀ.ᝂ iObjKind)
        {
            this.type = iObjKind;
            // Only the two listed kinds set objID; any other value leaves it at the enum default.
            switch (type)
            {
                case global::ᜀ.ᝂ.ᜇ: this.objID = global::ᜀ.ᝃ.ᜇ; break;
                case global::ᜀ.ᝂ.ᜈ: this.objID = global::ᜀ.ᝃ.ᜈ; break;
            }
        }

        /// <summary>
        /// Implemented by derived classes to build the wrapper for a value; aal calls it with null.
        /// </summary>
        internal abstract ᜂ.ᝎ ᜀ(object p0);

        int ICollection.Count
        {
            // Count comes from the dictionary, while enumeration and Clear go through the native
            // control's search, so the two views are kept apart.
            get { return this.dictionary.Count; }
        }

        /// <summary>
        /// Gets the number of objects in the ControlCollection.
        /// </summary>    
        public int Count
        {
            get { return this.dictionary.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Clear the content of the collection.
        /// </summary>
        public void Clear()
        {
            // Holds the position returned by the search, where 0 means nothing left.
            int lngRet = 0;

            // select object first
            this.internalControl.ᜄ(this.internalTX);

            do
            {
                // search for object
                lngRet = this.internalControl.ᜀ(this.internalTX, FIND_NEXT_OBJECT, 0, (int)this.objID);

                // remove object
                if (lngRet != 0)
                {
                    this.internalControl.ᜀ(this.internalTX, REMOVE_OBJECT, lngRet, 0);
                }
            } while (lngRet != 0);

            // destroy selection
            this.internalControl.ᜅ(this.internalTX);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            this.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the ControlCollection to an System.Array, 
        /// starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination 
        /// of the elements copied from ControlCollection.</param>
        /// <param name="index">A 32-bit integer that represents the index in
        /// the array at which copying begins.
        /// </param>
        public void CopyTo(Array array, int index)
        {
            // Uses ControlEnumerator, so each element is a newly built frame; Array.SetValue
            // throws if the array is too short from index.
            foreach (FrameBase item in this)
            {
                array.SetValue(item, index++);
            }
        }



        internal void ᜀ(ObteZoCore iTXCore, ᜀ.ᝡ iTX)
        {
            // Must run before Clear, insertion or enumeration, which dereference internalControl.
            this.internalControl = iTXCore;
            this.internalTX = iTX;
        }

        internal bool ᜀ(FrameBase frm, object o, FrameInsertionMode InsertionMode, int TextPosition, Point Position, int iAngle, int Zoom)
        {
            bool blnRet = false;
            ᜂ.ᝎ iObj;
            int currentPosition;

            // A null value is rejected before any native call is made.
            if (o == null)
            {
                throw new ArgumentException();
            }

            // create object
            iObj = this.ᜀ(o);
            iObj.pᜆ = false;
            IntPtr tnr = iObj.pᜁ;
            

            // The position is read and registered before the frame inserts the object, so the
            // dictionary already holds it while insertion runs.
            currentPosition = this.internalControl.ᜀ(global::ᜀ.ᜪ.ᠠ, 0, 0);
            this.dictionary.Add(currentPosition, iObj);

            // insert object
            blnRet = frm.ᜀ(internalControl, internalTX, (int)InsertionMode, TextPosition, Position, iAngle, Zoom, tnr);

            // remove if failed
            if ((!blnRet) || (currentPosition != frm.wa))
            {
                this.dictionary.Remove(currentPosition);

                // destroy if not failed
                if (blnRet)
                {
                    this.internalControl.ᜀ(this.internalTX, REMOVE_OBJECT, frm.wa, 0);
                    blnRet = false;
                }
            }

            return blnRet;
        }

        internal object ᜀ(int position)
        {
            // Throws KeyNotFoundException when the position was never registered.
            return dictionary[position].pᜀ;
        }

        internal bool ᜀ(System.IntPtr obj)
        {
            // Linear scan comparing each wrapper's pᜁ handle with the given pointer.
            foreach (KeyValuePair<int, ᜂ.ᝎ> item in dictionary)
            {
                if (item.Value.pᜁ == obj)
                {
                    return true;
                }            
            }
            return false;
        }

        /// <summary>
        /// Provides an enumerator for ControlCollection.
        /// </summary>
        public ControlCollection.ControlEnumerator GetEnumerator()
        {
            return new ControlCollection.ControlEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ControlCollection.ControlEnumerator(this);
        }

        internal IntPtr aal(int position)
        {
            ᜂ.ᝎ item = null;
            IntPtr rReturn = IntPtr.Zero;
            try
            {
                // Any failure, including a duplicate position key in Add, lands in the catch,
                // which calls aad on a created item and returns IntPtr.Zero.
                item = ᜀ(null);
                item.aac();
                item.pᜆ = false;
                dictionary.Add(position, item);
                rReturn = item.pᜁ;
            }
            catch
            {
                if (item != null) item.aad();
            }

            return rReturn;
        }

        /// <summary>
        /// Gets the size of the native image data.
        /// </summary>
        internal IntPtr ᜁ(int position)
        {
            // Returns the full header-plus-body length, or 0 on any failure; the stream stays
            // cached so the following copy for the same position reuses it.
            int dwSize = 0;
            try
            {
                this.PreparePictureStream(position);                
                dwSize = (int)pictureMemoryStream.Length;
            }
            catch
            {
            }
            return new IntPtr(dwSize);
        }

        /// <summary>
        /// Gets the chart object in native format.
        /// </summary>
        internal IntPtr ᜀ(int position, IntPtr hMem)
        {
            long dwSize = 0;
            try
            {
                // The caller's buffer must be at least the size reported by ᜁ(position). The
                // result is the address just past the data, e.g. hMem 0x1000 and length 40 give
                // 0x1028; the cache is then cleared. On failure the result is 0.
                this.PreparePictureStream(position);                
                Marshal.Copy(pictureMemoryStream.GetBuffer(), 0, hMem, (int)pictureMemoryStream.Length);
                dwSize = hMem.ToInt64() + pictureMemoryStream.Length;

                pictureObjID = 0;
                pictureMemoryStream.Close();
                pictureMemoryStream = null;
            }
            catch
            {
            }

            return new IntPtr(dwSize);
        }

        /// <summary>
        /// Stores the chart object in native format.
        /// </summary>
        internal IntPtr ᜁ(int position, IntPtr hMem)
        {
            int dwSize = 0;

            long aligned = 0;

            try
            {
                byte[] headerBytes = new byte[STORE_HEADERSIZE];
                // Reads only the header first to learn the body size from its third field, then
                // copies header and body together.
                Marshal.Copy(hMem, headerBytes, 0, STORE_HEADERSIZE);
                MemoryStream msHeader = new MemoryStream(headerBytes);
                BinaryReader brHeader = new BinaryReader(msHeader);

                brHeader.ReadInt32();
                brHeader.ReadInt32();
                dwSize = brHeader.ReadInt32();
                brHeader.Close();


                headerBytes = new byte[STORE_HEADERSIZE + dwSize];
                Marshal.Copy(hMem, headerBytes, 0, STORE_HEADERSIZE + dwSize);
                msHeader = new MemoryStream(headerBytes);
                // Positions the stream at the body so the object reads its data without the
                // header.
                msHeader.Seek(STORE_HEADERSIZE, SeekOrigin.Begin);
                
                // restore object
                this.dictionary[position].ᜀ(msHeader);
                msHeader.Close();

                // Address just past the consumed block, e.g. body size 24 gives hMem + 40; 0 if
                // anything failed.
                aligned = hMem.ToInt64() + STORE_HEADERSIZE + dwSize;
            }
            catch 
            {
            }
            return new IntPtr(aligned);
        }

        /// <summary>
        /// Emf painting functionality.
        /// </summary>
        internal IntPtr ᜀ(int iPosition, IntPtr nHDC, Rectangle rect)
        {
            Graphics g = null;

            IntPtr rReturn = IntPtr.Zero;

            try
            {
                g = Graphics.FromHdc(nHDC);
                g.PageUnit = GraphicsUnit.Point;
                // 0.05 of a point is 1/1440 inch, so one page unit is a twentieth of a point.
                g.PageScale = 0.05f;  // scale for better resolution

                // transform the drawing rectangle from page to device space
                Point[] points = new Point[] { new Point(rect.X, rect.Y), new Point(rect.X + rect.Width, rect.Y + rect.Height) };
                // TransformPoints takes the destination space first, so this maps the corners from
                // device pixels into those page units; at 96 dpi, 96 pixels become 1440 units.
                g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.Device, points);

                // build new rectangle
                Rectangle newRectangle = new Rectangle(points[0].X, points[0].Y, points[1].X - points[0].X, points[1].Y - points[0].Y);

                this.dictionary[iPosition].ᜀ(g, newRectangle);
                // Returns 1 on success and zero when any step throws.
                rReturn = new IntPtr(1);
            }
            catch
            {
            }
            finally
            {
                if (g != null) g.Dispose();
            }
            return rReturn;
        }

        internal IntPtr ᜁ(int iPosition, IntPtr nHDC, Rectangle rect)
        {
            Graphics g = null;
            Graphics drawGraphics = null;
            Bitmap bmp = null;

            IntPtr rReturn = IntPtr.Zero;

            try
            {
                // The bitmap is rect's size in pixels; a zero width or height makes the
                // constructor throw, which ends in a zero result.
                bmp = new Bitmap(rect.Width, rect.Height);
                Rectangle bmpDrawingRectangle = new Rectangle(0, 0, rect.Width, rect.Height);
                // Only the stored resolution metadata changes; the pixel size stays rect.Width by
                // rect.Height.
                bmp.SetResolution(1440f, 1440f);

                // draw the content in the bitmap (as GDI can paint better in normal pixel mode...)
                drawGraphics = Graphics.FromImage(bmp);
                drawGraphics.PageUnit = GraphicsUnit.Pixel;
                drawGraphics.PageScale = 1;

                this.dictionary[iPosition].ᜀ(drawGraphics, bmpDrawingRectangle);

                // now draw the bitmap through the GDI context
                g = Graphics.FromHdc(nHDC);
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1;
                // Drawing with an explicit destination rectangle stretches the bitmap to fill
                // rect.
                g.DrawImage(bmp, rect);

                rReturn = new IntPtr(1);
            }
            catch
            {
            }
            finally
            {
                if (drawGraphics != null) drawGraphics.Dispose();
                if (g != null) g.Dispose();
                if (bmp != null) bmp.Dispose();
            }
            return rReturn;
        }

        internal IntPtr ᜂ(int iPosition, IntPtr nHDC, Rectangle rect)
        {
            Graphics g = null;
            Graphics drawGraphics = null;
            Metafile mf = null;
            MemoryStream mfStream = null;

            IntPtr rReturn = IntPtr.Zero;

            try
            {
                // get data object
                ᜂ.ᝎ obj = this.dictionary[iPosition];

                // create temporary metafile
                mfStream = new MemoryStream();
                // The metafile takes its reference device from nHDC and records into mfStream.
                mf = new Metafile(mfStream, nHDC);

                // draw the content in the metafile
                drawGraphics = Graphics.FromImage(mf);
                // The object draws at its own size (pᜃ as width, pᜂ as height), and DrawImage
                // later scales that to rect.
                Rectangle mfDrawingRectangle = new Rectangle(0, 0, obj.pᜃ, obj.pᜂ);

                obj.ᜀ(drawGraphics, mfDrawingRectangle);

                // GDI+ completes a metafile's recording only when its Graphics is disposed, so
                // this must happen before playback; nulling it keeps the finally block from
                // disposing it again.
                drawGraphics.Dispose();
                drawGraphics = null;

                // now draw the metafile through the GDI context
                g = Graphics.FromHdc(nHDC);
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1;
                g.DrawImage(mf, rect);

                rReturn = new IntPtr(1);
            }
            catch
            {
            }
            finally
            {
                if (drawGraphics != null) drawGraphics.Dispose();
                if (g != null) g.Dispose();
                if (mf != null) mf.Dispose();
                if (mfStream != null) mfStream.Dispose();
            }
            return rReturn;
        }

        private MemoryStream CreateBackupStream(ᜂ.ᝎ obj)
        {
            // get memory stream
            MemoryStream ms = new MemoryStream();

            //prepare backup header
            BinaryWriter brw = new BinaryWriter(ms);
            int idxStartCode, idxHeaderLength, size;

            idxStartCode = START_CODE;
            idxHeaderLength = STORE_HEADERSIZE;
            size = 0;

            // Header written with size 0 as a placeholder, to be patched once the body length is
            // known.
            brw.Write(idxStartCode);
            brw.Write(idxHeaderLength);
            brw.Write(size);
            brw.Write(0);

            // backup data
            obj.ᜁ(ms);
            
            //body size: total - backuph
            size = (int)ms.Length - idxHeaderLength;

            //update backuph.ObjectLength
            ms.Seek(8, SeekOrigin.Begin);
            // Overwrites the placeholder at offset 8; Length is unchanged, and later readers use
            // GetBuffer and Length rather than the position.
            brw.Write(size);

            return ms;
        }

        private void PreparePictureStream(int position)
        {
            // Rebuilds when another position is requested or nothing is cached; the old stream is
            // closed first.
            if (this.pictureObjID != position || pictureMemoryStream == null)
            {
                this.pictureObjID = 0;
                if (this.pictureMemoryStream != null)
                {
                    this.pictureMemoryStream.Close();
                    this.pictureMemoryStream = null;
                }

                // An unknown position throws here, and the calling methods' catch blocks absorb
                // it.
                pictureMemoryStream = this.CreateBackupStream(dictionary[position]);
                this.pictureObjID = position;
            }
        }

        /// <summary>
        /// Stores the chart object in native image format gif, wmf, png, jpg.
        /// </summary>
        internal IntPtr ᜀ(int position, int ImageFormat)
        {
            System.Drawing.Imaging.ImageFormat imageFormatObj;
            IntPtr hMem = IntPtr.Zero;
            System.IO.MemoryStream streamObj;

            // Codes 1 to 7 pick a format; any other code falls back to Bmp.
            switch (ImageFormat)
            {
                case 1: imageFormatObj = System.Drawing.Imaging.ImageFormat.Bmp; break;
                case 2: imageFormatObj = System.Drawing.Imaging.ImageFormat.Tiff; break;
                case 3: imageFormatObj = System.Drawing.Imaging.ImageFormat.Wmf; break;
                case 4: imageFormatObj = System.Drawing.Imaging.ImageFormat.Png; break;
                case 5: imageFormatObj = System.Drawing.Imaging.ImageFormat.Jpeg; break;
                case 6: imageFormatObj = System.Drawing.Imaging.ImageFormat.Gif; break;
                case 7: imageFormatObj = System.Drawing.Imaging.ImageFormat.Emf; break;
                default:
                    imageFormatObj = System.Drawing.Imaging.ImageFormat.Bmp;
                    break;
            }

            try
            {
                // save object to memory stream
                streamObj = new MemoryStream();
                this.dictionary[position].ᜀ(streamObj, imageFormatObj);

                // move to the image data
                hMem = Marshal.AllocHGlobal((int)streamObj.Length);
                Marshal.Copy(streamObj.GetBuffer(), 0, hMem, (int)streamObj.Length);
            }
            catch
            {
                // On failure any allocated block is freed and IntPtr.Zero is returned.
                if (hMem != System.IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(hMem);
                }
                hMem = System.IntPtr.Zero;
            }
            return hMem;
        }

        /// <summary>
        /// Removes the given item from the ControlCollection.
        /// </summary>	
        /// <param name="position">position of the object.</param>
        /// <returns>True if successfull, False otherwise.</returns>
        internal bool aan(int position)
        {
            bool blnRet = false;
            try
            {
                // remove object from storage if selected
                if (this.pictureObjID == position && pictureMemoryStream != null)
                {
                    this.pictureObjID = 0;
                    this.pictureMemoryStream = null;
                }

                // aad runs before removal; a missing position throws, and the catch turns that
                // into false.
                dictionary[position].aad();
                blnRet = dictionary.Remove(position);
            }
            catch { };

            return blnRet;
        }


        /// <summary>
        /// Supports a simple iteration over a ControlCollection.
        /// </summary>
        public class ControlEnumerator : IEnumerator
        {
            /// <summary>
            /// 0 means before the first item; the native search also returns 0 when no object
            /// follows.
            /// </summary>
            private int position = 0;
            private ControlCollection cc;

            /// <summary>
            /// Initializes a new ControlEnumerator class
            /// </summary>
            public ControlEnumerator(ControlCollection cc)
            {
                this.cc = cc;
            }

            /// <summary>
            /// Sets the enumerator pointer to the next position.
            /// </summary>
            /// <returns>True if there are more positions, False otherwise.</returns>
            public bool MoveNext()
            {
                // Passes the current position so the search continues after it.
                position = cc.internalControl.ᜀ(cc.internalTX, FIND_NEXT_OBJECT, position, (int)cc.objID);
                if (position != 0)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Sets the enumerator pointer to the first element in the collection.
            /// </summary>
            public void Reset()
            {
                position = 0;
            }

            /// <summary>
            /// Gets the current object pointed to by the enumerator.
            /// </summary>
            public object Current
            {
                get
                {
                    // Position 0 means MoveNext has not run yet or has already reached the end.
                    if (position == 0)
                    {
                        throw new InvalidOperationException();
                    }
                    // Builds a new frame on every access; a native object missing from the
                    // dictionary throws KeyNotFoundException, and kinds other than the two listed
                    // return null.
                    switch (cc.type)
                    {
                        case global::ᜀ.ᝂ.ᜇ:
                            return new ChartFrame(cc.internalControl, cc.internalTX, position, cc.dictionary[position].pᜀ);
                        case global::ᜀ.ᝂ.ᜈ:
                            return new BarcodeFrame(cc.internalControl, cc.internalTX, position, cc.dictionary[position].pᜀ);
                    }
                    return null;
                }
            }
        } // class
    } // class
}
