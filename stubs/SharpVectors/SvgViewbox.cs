// Stand-in of SharpVectors (not served by NuGet here): the SVG view box, a plain WPF view box that keeps its source.
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public Stream StreamSource { get; set; }
    }
}
