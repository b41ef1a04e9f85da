using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// A window that hosts the XPS viewer in its client area, opens the file named by the first
/// argument, and shows in its title the page count and then each toolbar command that arrives.
/// </summary>
internal unsafe class Program : Form
{
	/// <summary>Names of the commands whose messages run from 0x5400 to 0x5405.</summary>
	private static readonly string[] commandNames = { "thumbnails", "add audio", "delete audio", "play audio", "properties", "save as" };

	private readonly CPMXpsWnd* wnd;
	private readonly string fileName;

	[STAThread]
	private static void Main(string[] args)
	{
		Application.Run(new Program(args.Length > 0 ? args[0] : ""));
	}

	/// <summary>Allocates the viewer's window record and clears its handle and page count.</summary>
	private Program(string fileName)
	{
		this.fileName = fileName;
		wnd = (CPMXpsWnd*) Marshal.AllocHGlobal(sizeof(CPMXpsWnd));
		Module1.WndConstruct(wnd);
	}

	/// <summary>
	/// Creates the viewer over the client area, opens the file, shows its page count and keeps
	/// the viewer sized to the client area from then on.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		Module1.WndCreate(wnd, 0, 0, ClientSize.Width, ClientSize.Height, (HWND__*) Handle);
		IntPtr path = Marshal.StringToHGlobalAnsi(fileName);
		Module1.WndViewFile(wnd, (sbyte*) path);
		Marshal.FreeHGlobal(path);
		Text = fileName + " - " + Module1.WndGetPageCount(wnd) + " pages";
		Resize += (sender, args) => Module1.WndResize(wnd, ClientSize.Width, ClientSize.Height);
	}

	/// <summary>Shows the name of each toolbar command the viewer sends.</summary>
	protected override void WndProc(ref Message m)
	{
		if (m.Msg >= 0x5400 && m.Msg <= 0x5405)
			Text = fileName + " - " + commandNames[m.Msg - 0x5400];
		base.WndProc(ref m);
	}

	/// <summary>Closes the document, destroys the viewer's window and frees the record.</summary>
	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		Module1.WndClose(wnd);
		Module1.WndDestruct(wnd);
		Marshal.FreeHGlobal((IntPtr) wnd);
		base.OnFormClosing(e);
	}
}
