using System.Drawing;
using System.IO;
using System.Reflection;

namespace JalteLor.Properties
{
    /// <summary>
    /// The program's own pictures, built into the assembly (Properties\error.png).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The mark of the error toast. Each call returns a new copy that does not hold the stream.
        /// </summary>
        internal static Bitmap error
        {
            get
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JalteLor.Properties.error.png"))
                using (Bitmap bitmap = new Bitmap(stream))
                {
                    return new Bitmap(bitmap);
                }
            }
        }
    }
}
