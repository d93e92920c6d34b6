/*
 * Renders text as a QR code bitmap with QRCoder, with an optional picture in the centre. The
 * picture comes either from a file path or from a Bitmap that is passed in. Both overloads map the
 * level letter to an error-correction level in the same way; they differ only in where the icon
 * comes from and in the default icon border.
 */
using QRCoder;
using System.Drawing;

namespace BRINEZA.Unility
{
    public class QRCoderTool
    {
        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="TextContent">文本内容</param>
        /// <param name="pixel">像素</param>
        /// <param name="darkColor">黑色</param>
        /// <param name="lightColor">白色</param>
        /// <param name="iconPath">中间图片路径</param>
        /// <param name="whiteBorder">是否带白边</param>
        /// <param name="level">容错等级</param>
        public static Bitmap Generate(string TextContent, int pixel, Color darkColor, Color lightColor, string iconPath = "", int iconSize = 20, int iconBorder = 1, bool whiteBorder = false, string level = "Q")
        {
            QRCodeGenerator qRCodeGenerator = new QRCodeGenerator();
            // Only "L", "M" and "Q" are recognised. Any other string, including lowercase letters,
            // selects H, the highest error-correction level.
            QRCodeData qRCodeData = qRCodeGenerator.CreateQrCode(TextContent, level == "L" ? QRCodeGenerator.ECCLevel.L :
            level == "M" ? QRCodeGenerator.ECCLevel.M : level == "Q" ? QRCodeGenerator.ECCLevel.Q : QRCodeGenerator.ECCLevel.H);
            QRCode qRCode = new QRCode(qRCodeData);
            if (string.IsNullOrEmpty(iconPath))
            {
                // pixel is the size of one module in pixels, so the image width grows with both
                // pixel and the length of the text. whiteBorder decides whether the quiet zone
                // around the code is drawn.
                return qRCode.GetGraphic(pixel, darkColor, lightColor, whiteBorder);
            }
            // The file is loaded again on every call, and a missing file makes the Bitmap
            // constructor throw. iconSize is passed on as the icon's size in percent of the code.
            using Bitmap icon = new Bitmap(iconPath);
            return qRCode.GetGraphic(pixel, darkColor, lightColor, icon, iconSize, iconBorder, whiteBorder);
        }
        /// <summary>
        /// 回归版本
        /// </summary>
        public static Bitmap Generate(string TextContent, int pixel, Color darkColor, Color lightColor, Bitmap icon = null, int iconSize = 20, int iconBorder = 10, bool whiteBorder = false, string level = "Q")
        {
            QRCodeGenerator qRCodeGenerator = new QRCodeGenerator();
            QRCodeData qRCodeData = qRCodeGenerator.CreateQrCode(TextContent, level == "L" ? QRCodeGenerator.ECCLevel.L :
            level == "M" ? QRCodeGenerator.ECCLevel.M : level == "Q" ? QRCodeGenerator.ECCLevel.Q : QRCodeGenerator.ECCLevel.H);
            QRCode qRCode = new QRCode(qRCodeData);
            // A null icon produces the plain code, just as an empty path does in the other
            // overload.
            if (icon is null)
            {
                return qRCode.GetGraphic(pixel, darkColor, lightColor, whiteBorder);
            }
            return qRCode.GetGraphic(pixel, darkColor, lightColor, icon, iconSize, iconBorder, whiteBorder);
        }
    }
}
