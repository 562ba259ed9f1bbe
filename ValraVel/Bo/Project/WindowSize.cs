/*
 * A serializable width and height pair that mirrors System.Drawing.Size, with conversions both
 * ways and in-place updates from either type.
 */
using System;
using System.Drawing;

namespace ValraVel.Bo.Project
{

    [Serializable]
    public class WindowSize
    {
        /// <summary>
        /// Leaves Width and Height at 0.
        /// </summary>
        public WindowSize()
        {

        }

        public WindowSize( Int32 width, Int32 height )
        {
            Width = width;
            Height = height;
        }

        public WindowSize( Size size ) : this( size.Width, size.Height ) { }

        public Int32 Width { get; set; }
        public Int32 Height { get; set; }

        public void Update( Size size )
        {
            Width = size.Width;
            Height = size.Height;
        }

        /// <summary>
        /// A null size throws NullReferenceException.
        /// </summary>
        public void Update( WindowSize size )
        {
            Width = size.Width;
            Height = size.Height;

        }

        public Size ToSize()
        {
            return new Size( Width, Height );
        }
    }
}
