// Stand-in for the SVGImporter asset's SVGImage: a UI graphic drawn from a vector asset; the scripts
// read only its draw type.
using UnityEngine;

namespace SVGImporter
{
    public class SVGImage : MonoBehaviour
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Type type;
    }
}
