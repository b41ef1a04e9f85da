/*
 * Builds pages of WPF drawings and saves them as one XPS document. Each XCreate starts a new
 * DrawingVisual, adds it to the shared list in XpsHost and opens its drawing context. The text,
 * image and line calls draw into that context until XEnd closes it; after that they draw nothing.
 * The scale calls set a transform on the current visual, XSave writes every collected visual as
 * its own page, and XClear empties the list. Drawing and scaling errors are swallowed, and the
 * wrappers ignore their CXpsCreator pointer.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

/// <summary>
/// Sequential ANSI layout matching the Win32 LOGFONTA structure, so a native pointer can be read
/// directly; only the height, underline flag and face name are used here.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
internal unsafe struct tagLOGFONTA
{
	public int lfHeight;
	public int lfWidth;
	public int lfEscapement;
	public int lfOrientation;
	public int lfWeight;
	public byte lfItalic;
	public byte lfUnderline;
	public byte lfStrikeOut;
	public byte lfCharSet;
	public byte lfOutPrecision;
	public byte lfClipPrecision;
	public byte lfQuality;
	public byte lfPitchAndFamily;
	/// <summary>
	/// Null-terminated face name, read as an ANSI string to pick the typeface.
	/// </summary>
	public fixed sbyte lfFaceName[32];
}

internal static unsafe class XpsFunctions
{
	internal static CXpsCreator* XpsCreator(CXpsCreator* t, CXpsCreator* ignored)
	{
		return t;
	}

	internal static int fnXpsCreator()
	{
		return 42;
	}
	internal static CXpsCreator* GetXps(CXpsCreator* t)
	{
		return t;
	}

	internal static void XCreate(CXpsCreator* t)
	{
		CreateVisual();
	}
	internal static void XEnd(CXpsCreator* t)
	{
		EndDraw();
	}
	internal static void XScaleImage(CXpsCreator* t, double nWidth, double nHeight)
	{
		Xps_ScaleImage(nWidth, nHeight);
	}
	internal static void XScaleImage(CXpsCreator* t)
	{
		Xps_ScaleImage();
	}
	internal static void XScaleIsm(CXpsCreator* t, double nW, double nH)
	{
		Xps_ScaleIsm(nW, nH);
	}
	internal static void XText(CXpsCreator* t, char* szText, tagLOGFONTA* lplf, int x, int y, float s)
	{
		Xps_Text(szText, lplf, x, y, s);
	}
	internal static void XImage(CXpsCreator* t, sbyte* szImageFile, int x, int y, int nWidth, int nHeight)
	{
		Xps_Image(szImageFile, x, y, nWidth, nHeight);
	}
	internal static void XLine(CXpsCreator* t, int x1, int y1, int x2, int y2)
	{
		Xps_Line(x1, y1, x2, y2);
	}
	internal static int XSave(sbyte* szFileName)
	{
		return VisualToXps(szFileName);
	}
	internal static void XClear()
	{
		ClearList();
	}

	/// <summary>
	/// Drawing calls target only the most recently created visual; earlier visuals stay in the list
	/// for saving.
	/// </summary>
	internal static void CreateVisual()
	{
		XpsHost.visual = new DrawingVisual();
		XpsHost.dc = XpsHost.visual.RenderOpen();
		XpsHost.vc.Add(XpsHost.visual);
	}

	internal static void EndDraw()
	{
		if (XpsHost.dc != null)
		{
			XpsHost.dc.Close();
		}
		// Clearing the field makes later drawing calls skip their work instead of using a closed
		// context.
		XpsHost.dc = null;
	}
	/// <summary>
	/// Writes every collected visual as one page each, replacing any existing file; returns 1 when
	/// the file is written and 0 when opening or writing it fails.
	/// </summary>
	internal static int VisualToXps(sbyte* szFileName)
	{
		string fileName = new string(szFileName);
		Package package = null;
		try
		{
			package = Package.Open(fileName, FileMode.Create);
			VisualsToXpsDocument xpsdc = (VisualsToXpsDocument)XpsDocument.CreateXpsDocumentWriter(new XpsDocument(package)).CreateVisualsCollator();
			foreach (Visual vt in XpsHost.vc)
				xpsdc.Write(vt);
			xpsdc.EndBatchWrite();
		}
		catch (Exception)
		{
			return 0;
		}
		finally
		{
			if (package != null)
				package.Close();
		}
		return 1;
	}

	internal static void Xps_ScaleImage()
	{
		try
		{
			// Puts back the transform saved by the sized overload, which stays null until that
			// overload has scaled a visual.
			XpsHost.visual.Transform = XpsHost.scaletran;
		}
		catch (Exception)
		{ }
	}
	internal static void Xps_ScaleImage(double nWidth, double nHeight)
	{
		const double nSaveWidth = 816.0;
		const double nSaveHeight = 1056.0;
		double nProps;
		double nPropsw;
		double nPropsh;

		// Takes the smaller ratio so the content fits the 816 by 1056 area and keeps its aspect.
		// For 1632 by 1056 the ratios are 0.5 and 1.0, so both axes scale by 0.5. Smaller content
		// is enlarged.
		nPropsw = nSaveWidth / nWidth;
		nPropsh = nSaveHeight / nHeight;
		if (nPropsw < nPropsh)
			nProps = nPropsw;
		else
			nProps = nPropsh;
		try
		{
			if (nProps != 0)
			{
				XpsHost.nPage = (int)((nPropsh * nHeight / nSaveHeight) + 1);
				ScaleTransform st
					= new ScaleTransform(nProps, nProps);
				// Keeps the previous transform so the parameterless overload can restore it.
				XpsHost.scaletran = XpsHost.visual.Transform;
				XpsHost.visual.Transform = st;
			}
		}
		catch (Exception)
		{ }
	}

	internal static void Xps_ScaleIsm(double nWidth, double nHeight)
	{
		const double nSaveWidth = 816.0;
		const double nSaveHeight = 1056.0;
		double nProps;
		double nPropsw;
		double nPropsh;

		ScaleTransform st = null;
		nPropsw = nSaveWidth / nWidth;
		nPropsh = nSaveHeight / nHeight;
		// Unlike Xps_ScaleImage, this scales only content wider or taller than the area, so it
		// never enlarges. For 1000 by 800 the ratios are 0.816 and 1.32, giving a uniform 0.816
		// scale. The previous transform is not kept.
		if (nPropsw < 1 || nPropsh < 1)
		{
			if (nPropsw < nPropsh)
				nProps = nPropsw;
			else
				nProps = nPropsh;
			try
			{
				if (nProps != 0)
				{
					XpsHost.nPage = (int)((nPropsh * nHeight / nSaveHeight) + 1);
					st = new ScaleTransform(nProps, nProps);
					XpsHost.visual.Transform = st;
				}
			}
			catch (Exception)
			{ }
		}
	}


	internal static void Xps_Text(char* szText, tagLOGFONTA* lplf, int x, int y, float fScale)
	{
		TextDecoration textd = null;
		TextDecorationCollection textdc = null;
		try
		{
			string tt = new string(szText);
			if (tt.Length == 0)
				return;
			// Zero takes the system's default size and a negative height is read as an absolute
			// size; the size is then scaled, and a negative result becomes 1.
			double fsize = (lplf->lfHeight);
			// For lfHeight -12 and fScale 1.5, the size becomes 12 and then 18.
			if (fsize == 0)
				fsize = SystemFonts.MessageFontSize;
			if (fsize < 0)
				fsize = -fsize;
			if (fsize > 0)
				fsize = (double)(float)fsize * fScale;
			if (fsize < 0)
				fsize = 1;
			sbyte* p;
			p = lplf->lfFaceName;
			string fname = new string(p);
			FormattedText fmt = new FormattedText(tt, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
				new Typeface(fname), fsize, Brushes.Black);
			// Only a value of exactly 1 adds an underline; other nonzero values add none.
			if (lplf->lfUnderline == 1)
			{
				textdc = new TextDecorationCollection();
				textd = new TextDecoration();
				textd.Location = TextDecorationLocation.Underline;
				textdc.Add(textd);
				fmt.SetTextDecorations(textdc);
			}
			if (XpsHost.dc != null)
			{
				Point pt = new Point(x, y);
				XpsHost.dc.DrawText(fmt, pt);
			}
		}
		catch (Exception)
		{ }
	}

	internal static void Xps_Image(sbyte* szImageFile, int x, int y, int nWidth, int nHeight)
	{
		try
		{
			Uri uri;
			string szFile = new string(szImageFile);
			uri = new Uri(szFile, UriKind.RelativeOrAbsolute);
			// A relative file name is taken from the current directory.
			if (!uri.IsAbsoluteUri)
				uri = new Uri(Path.GetFullPath(szFile));
			if (XpsHost.dc != null)
			{
			Rect rt;
			rt = new Rect(x, y, nWidth, nHeight);
			// The image is stretched to fill the given rectangle.
			XpsHost.dc.DrawImage(new BitmapImage(uri), rt);
			}
		}
		catch (Exception) { }
	}

	internal static void Xps_Line(int x1, int y1, int x2, int y2)
	{
		try
		{
			Pen p;
			// Lines are always red and one unit wide.
			p = new Pen(Brushes.Red, 1.0);
			if (XpsHost.dc != null)
			{
				Point pt2 = new Point(x2, y2);
				Point pt1 = new Point(x1, y1);
				XpsHost.dc.DrawLine(p, pt1, pt2);
			}
		}
		catch (Exception) { }
	}

	internal static void ClearList()
	{
		// Only the page list is emptied; the current visual and any open context are kept.
		XpsHost.vc.Clear();
	}
}
