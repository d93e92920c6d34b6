/*
 * Checks the enum helpers, attribute lookups, property access by name and SVG-to-XAML conversion
 * against a small enum, a two-property model and a fixed SVG string. Mode has one member with a
 * Description and one without, and Model has one property with DisplayName and one without, so
 * each lookup is tried with and without its attribute.
 */
using System.ComponentModel;

namespace BRINEZA.Unility.Tests
{
    public class ReflectionToolsTests
    {
        public enum Mode
        {
            [Description("Stopped")] Off = 0,
            On = 3,
        }

        public class Model
        {
            [DisplayName("Shown")] public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void EnumTool_ListsDescribesIteratesAndConverts()
        {
            // Entries come in declaration order, and a member without Description gets an empty
            // description.
            Assert.Equal(new[] { "Off:0:Stopped", "On:3:" }, EnumTool.EnumToList<Mode>().Select(e => $"{e.EnumName}:{e.EnumValue}:{e.Description}"));
            Assert.Equal("Stopped", Mode.Off.ToDescription());
            // Without a Description, ToDescription falls back to the member name.
            Assert.Equal("On", Mode.On.ToDescription());
            // GetDescription reads DisplayName and otherwise returns the property name.
            Assert.Equal("Shown", typeof(Model).GetProperty("Name").GetDescription());
            Assert.Equal("Count", typeof(Model).GetProperty("Count").GetDescription());
            Assert.Null(typeof(Model).GetProperty("Count").GetAttribute<DescriptionAttribute>());

            var seen = new List<Mode>();
            EnumTool.ForEach<Mode>(seen.Add);
            Assert.Equal(new List<Mode> { Mode.Off, Mode.On }, seen);

            Assert.Equal(Mode.On, EnumTool.EnumValueToEnumObj<Mode>(3));
            Assert.Equal(Mode.Off, EnumTool.EnumKeyToEnumObj<Mode>("Off"));
        }

        [Fact]
        public void ReflexTool_ReadsAndSetsPropertiesByName()
        {
            var model = new Model { Name = "pump" };
            // The string "12" is converted for the int property, and the same model instance is
            // returned.
            Assert.Same(model, ReflexTool.SetModelValue("Count", "12", model));
            Assert.Equal(12, model.Count);
            Assert.Equal("12", ReflexTool.GetModelValue("Count", model));
            Assert.Equal("pump", ReflexTool.GetModelValue("Name", model));
            model.Name = "";
            // An empty string property reads back as null.
            Assert.Null(ReflexTool.GetModelValue("Name", model));

            // An unknown property name ends in NullReferenceException, for reads and writes alike.
            Assert.Throws<NullReferenceException>(() => ReflexTool.GetModelValue("Missing", model));
            Assert.Throws<NullReferenceException>(() => ReflexTool.SetModelValue("Missing", "1", model));
        }

        [Fact]
        public void SvgTool_TurnsPathsIntoGeometryDrawings()
        {
            // The second path has no fill and an extra p-id attribute, and the empty group adds
            // nothing.
            const string svg = "<svg><path d=\"M0 0L1 1\" fill=\"#ff0000\"/><path d=\"M2 2\" p-id=\"7\"/><g/></svg>";

            Assert.True(SvgTool.SvgCodeConverter("Icon", "note", svg, out var xaml));
            // A missing fill becomes #000000; lines are joined with Environment.NewLine, and the
            // text ends with one.
            Assert.Equal(string.Join(Environment.NewLine, "<!--note-->", "<DrawingImage x:Key=\"Icon\">", "<DrawingImage.Drawing>", "<DrawingGroup>",
                "<GeometryDrawing Brush=\"#ff0000\" Geometry=\"M0 0L1 1\" />", "<GeometryDrawing Brush=\"#000000\" Geometry=\"M2 2\" />",
                "</DrawingGroup>", "</DrawingImage.Drawing>", "</DrawingImage>", ""), xaml);

            SvgTool.SvgCodeConverter("Icon", "note", svg, out xaml, "#00ff00");
            // The override colour replaces both fills; splitting on it gives one piece more than
            // it has matches.
            Assert.Equal(2, xaml.Split(new[] { "Brush=\"#00ff00\"" }, StringSplitOptions.None).Length - 1);

            // A lone path with no svg root is converted too.
            SvgTool.SvgCodeConverter("Icon", "note", "<path id=\"a1\" d=\"M3 3\" fill=\"#0000ff\"/>", out xaml);
            Assert.Contains("<GeometryDrawing Brush=\"#0000ff\" Geometry=\"M3 3\" />", xaml);
        }
    }
}
