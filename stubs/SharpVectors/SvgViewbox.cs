// Stand-in for the SharpVectors SVG viewer, which no package registry here serves. It is a renderer,
// so this is only a plain Viewbox that holds the SVG's Source and draws nothing, so that the
// windows that name it build and run.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public Uri Source { get; set; }
    }
}
