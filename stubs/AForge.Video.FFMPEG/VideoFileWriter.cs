// Replaces AForge.Video.FFMPEG's VideoFileWriter: a plain stand-in encoder. No file is opened
// through it (the album never calls Open), so written frames are dropped.
using System.Drawing;

namespace AForge.Video.FFMPEG
{
    public class VideoFileWriter
    {
        public void WriteVideoFrame(Bitmap frame)
        {
        }

        public void Close()
        {
        }
    }
}
