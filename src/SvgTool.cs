/*
 * Turns SVG text into WPF XAML markup: a DrawingImage resource keyed by Name that holds one
 * GeometryDrawing for each path element. The annotation is written as an XML comment above the
 * resource. The markup is returned through the out parameter; the method either returns true or
 * lets the exception propagate.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace BRINEZA.Unility
{
    public class SvgTool
    {
        /// <summary>
        /// svg内容转可用VS代码格式
        /// </summary>
        /// <param name="Name">图片key命名</param>
        /// <param name="Annotation">注释</param>
        /// <param name="SvgCode">Svg图片代码内容</param>
        /// <param name="Color">指定颜色</param>
        public static bool SvgCodeConverter(string Name, string Annotation, string SvgCode, out string VsCode, string Color = null)
        {
            VsCode = string.Empty;
            try
            {
                //转数组
                string[] dataList = SvgCode.Split('<');
                //自定义输出xxx.svg信息
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<!--" + Annotation + "-->");
                sb.AppendLine("<DrawingImage x:Key=\"" + Name + "\">");
                sb.AppendLine("<DrawingImage.Drawing>");
                sb.AppendLine("<DrawingGroup>");
                // Splitting on '<' puts each element's text in its own piece. Pieces without a d
                // attribute, such as the svg root or group elements, add nothing to the output.
                foreach (var data in dataList)
                {
                    //遍历筛选，获取指定字符串中的data和fill
                    if (data.Contains(" d=\"") && data.Contains(" fill=\"")) //指定判断条件（图标1）
                    {
                        //正则模式
                        Regex regex = new Regex("( d=\")(?<data>.*?)(\")(.*?)(fill=\")(?<color>.*?)(\")");//正则表达式

                        // The pattern expects d to come before fill inside the element. The value
                        // of d becomes the geometry, and the value of fill becomes the brush
                        // unless Color overrides it.
                        Match match = regex.Match(data);
                        //获取d的值和fill的值
                        string datavalue = match.Groups["data"].Value;
                        //如果传入的指定颜色不为空，则替换fill颜色
                        string colorvalue = !string.IsNullOrEmpty(Color) ? Color : match.Groups["color"].Value;
                        //指定输入格式
                        sb.AppendLine("<GeometryDrawing Brush=\"" + colorvalue + "\" Geometry=\"" + datavalue + "\" />");
                    }
                    else if (data.Contains(" d=\"") && (data.Contains(" fill=\"") || data.Contains(" p-id=\"")))//指定判断条件(图标2)//这些条件是适用于iconfont下载的svg图标
                    {
                        // This branch is only reached when d is present without fill, which here
                        // means the element has a p-id attribute instead. Such paths are drawn in
                        // black unless Color is given.
                        Regex regex = new Regex("( d=\")(?<data>.*?)(\")");//正则表达式

                        Match match = regex.Match(data);
                        string datavalue = match.Groups["data"].Value;
                        //如果传入指定颜色，则使用指定颜色，否则用默认颜色
                        string color = !string.IsNullOrEmpty(Color) ? Color : "#000000";
                        sb.AppendLine("<GeometryDrawing Brush=\"" + color + "\" Geometry=\"" + datavalue + "\" />");
                    }
                }
                sb.AppendLine("</DrawingGroup>");
                sb.AppendLine("</DrawingImage.Drawing>");
                sb.AppendLine("</DrawingImage>");
                // If no path matches, the output is still the wrapper with an empty DrawingGroup,
                // and the method returns true.
                VsCode = sb.ToString();
                return true;
            }
            catch
            {
                throw;
            }
        }
    }
}
