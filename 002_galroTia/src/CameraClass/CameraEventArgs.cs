/*
 * Carries a captured camera Bitmap as event data; the bitmap is set once in the constructor and
 * exposed read-only through the Bitmap property.
 */
using System;
using System.Drawing;

namespace CameraClass
{
    /// <summary>
    /// Mimics the System.EventArgs class, but passes more camera specific 
    /// information about the event that's happened.
    /// </summary>
    public class CameraEventArgs : System.EventArgs
    {
        private Bitmap bmp;

        /// <summary>
        /// constructor for event arguments
        /// </summary>
        /// <param name="bmp">Bitmap to return with event</param>
        public CameraEventArgs( Bitmap bmp )
        {
            // Stores the reference as given, so handlers share the caller's bitmap and depend on
            // its lifetime.
            this.bmp = bmp;
        }

        /// <summary>
        /// the camera bitmap that was captured
        /// </summary>
        public Bitmap Bitmap
        {
            get { return bmp; }
        }
    } // end of class CameraEventArgs
} // end of namespace
