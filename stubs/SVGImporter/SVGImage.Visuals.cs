// Stand-in for the SVG importer asset's UI image: the draw type the mask scripts read.
namespace SVGImporter
{
    public partial class SVGImage
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Type type;
    }
}
