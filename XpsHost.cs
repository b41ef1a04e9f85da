/*
 * Static drawing state shared by all XpsFunctions calls: current visual, context, pages and saved
 * transform.
 */
using System.Windows.Media;
using System.Collections.Generic;

public class XpsHost {
	public static DrawingVisual visual = null;
	public static DrawingContext dc = null;
	public static readonly List<Visual> vc= new List<Visual>();
	public static int nPage = 0;
	public static Transform scaletran = null;
}
