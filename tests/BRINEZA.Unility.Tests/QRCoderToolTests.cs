/*
 * Renders QR codes with and without a centre icon, given as a file path, a Bitmap or null. Each
 * image must decode back to its text with zbarimg.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace BRINEZA.Unility.Tests
{
    public class QRCoderToolTests
    {
        // Reads the code back with zbarimg (Debian's zbar-tools).
        private static string Decode(Bitmap bitmap)
        {
            // zbarimg reads files, so the bitmap goes through a GUID-named PNG.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            bitmap.Save(path, ImageFormat.Png);
            // --raw prints only the decoded text and -q drops status lines; Trim removes the
            // trailing newline.
            string text = Programs.Output("zbarimg", "--raw -q \"" + path + "\"").Trim();
            File.Delete(path);
            return text;
        }

        [Fact]
        public void Generate_FromAnIconFileOrWithout_DecodesToTheText()
        {
            var iconPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // A blank 40×40 image serves as the icon.
            using (var icon = new Bitmap(40, 40)) { icon.Save(iconPath, ImageFormat.Png); }

            using (var plain = QRCoderTool.Generate("plain text", 5, Color.Black, Color.White, "", whiteBorder: true))
                Assert.Equal("plain text", Decode(plain));
            // Level H, the highest QR error-correction level, leaves room for modules the icon
            // covers.
            using (var withIcon = QRCoderTool.Generate("icon file", 5, Color.Black, Color.White, iconPath, whiteBorder: true, level: "H"))
                Assert.Equal("icon file", Decode(withIcon));
            File.Delete(iconPath);
        }

        [Fact]
        public void Generate_WithABitmapOrNull_DecodesToTheText()
        {
            using (var icon = new Bitmap(40, 40))
            using (var withIcon = QRCoderTool.Generate("bitmap icon", 10, Color.Black, Color.White, icon, whiteBorder: true, level: "H"))
                Assert.Equal("bitmap icon", Decode(withIcon));
            // The cast picks the Bitmap overload rather than the path one.
            using (var plain = QRCoderTool.Generate("no icon", 5, Color.Black, Color.White, (Bitmap)null, whiteBorder: true, level: "L"))
                Assert.Equal("no icon", Decode(plain));
        }
    }
}
