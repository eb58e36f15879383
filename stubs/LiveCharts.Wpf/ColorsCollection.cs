// Stand-in for LiveCharts.Wpf (not served here): the colours that series take in turn.
using System.Collections.Generic;
using System.Windows.Media;

namespace LiveCharts.Wpf;

public class ColorsCollection : List<Color>
{
}
