// Stand-in for the SVG importer's asset type: a vector image asset (nothing is drawn).
namespace SVGImporter
{
    public partial class SVGAsset : UnityEngine.Object
    {
    }
}
