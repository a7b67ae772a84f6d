using System.Drawing;
using System.IO;
using System.Reflection;

namespace torriVan.Properties
{
    /// <summary>
    /// Ressources incorporées au programme : l'icône de la zone de notification et le modèle
    /// du classeur de description ISAD(G) (Isadg.xlsx).
    /// </summary>
    internal static class Resources
    {
        internal static Icon torrivanIco
        {
            get
            {
                return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("torriVan.images.torrivan.ico"));
            }
        }

        internal static byte[] Isadg
        {
            get
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("torriVan.Properties.Isadg.xlsx"))
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
