// Stand-in for the SVG importer asset's UI image: its colour (nothing is drawn).
namespace SVGImporter
{
    public partial class SVGImage : UnityEngine.UI.Graphic
    {
    }
}
