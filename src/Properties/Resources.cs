using System.IO;

namespace DJDesk.Properties
{
    /// <summary>
    /// The program's embedded resources.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The product list of the about panel, as UTF-8 JSON bytes (Properties/Products.json).
        /// </summary>
        internal static byte[] Products
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("DJDesk.Properties.Products.json"))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
