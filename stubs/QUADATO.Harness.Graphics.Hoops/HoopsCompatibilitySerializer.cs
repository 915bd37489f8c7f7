// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
// The renderer's own stream format (HSF) is not rebuilt: nodes saved in it are not read back.
using System.Drawing;
using System.IO;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// The renderer's reader of older data: images from their bytes; scene nodes in the renderer's own stream format
    /// keep what they hold, as that format is not rebuilt.
    /// </summary>
    public class HoopsCompatibilitySerializer : ICompatibilitySerializer
    {
        /// <summary>Leaves the node as it is: the renderer's own stream format is not read.</summary>
        public void LoadSceneNodeHSF(SceneNode n, byte[] data)
        {
        }

        /// <summary>The image the bytes (an image file's content) hold; null for no bytes.</summary>
        public Image GetImageFromData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream(data))
            using (Image image = Image.FromStream(ms))
            {
                return new Bitmap(image);
            }
        }
    }
}
