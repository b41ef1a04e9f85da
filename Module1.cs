/*
 * Hosts an XPS viewer page inside a native child window and exposes C-style functions, taking ANSI
 * string pointers, to view, zoom, search and print a document, save its pages as image files, and
 * keep annotations in XML files. The Wnd* functions work on a native record that holds the window
 * handle, the page count and the last viewed and annotation paths, and they pass each call on to a
 * static helper. Those helpers all act on one page kept in AvPageHost, so GetHwnd must run before
 * any view, zoom, viewer-print or annotation call, and creating a second window replaces the page
 * that every later call reaches. Print and ConvertFile open their own copy of a file and close it
 * before returning, without touching the viewer. Most functions return 1 for success and 0 for
 * failure, and they either turn exceptions into 0 or swallow them.
 */
using AvalonPage;
using System;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;

internal partial class Module1
{
    /// <summary>
    /// Win32 and C runtime imports; the kernel32 string functions read and write null-terminated
    /// ANSI byte buffers, which matches the sbyte pointers that the exported functions take.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrcmpA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern int lstrcmpA(sbyte* lpString1, sbyte* lpString2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrlenA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern int lstrlenA(sbyte* lpString);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DestroyWindow", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern int DestroyWindow(HWND__* hWnd);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrcatA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern sbyte* lstrcatA(sbyte* lpString1, sbyte* lpString2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrcpynA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern sbyte* lstrcpynA(sbyte* lpString1, sbyte* lpString2, int iMaxLength);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint = "_mbsrchr", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    public unsafe static extern byte* _mbsrchr(byte* str, uint c);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrcpyA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern sbyte* lstrcpyA(sbyte* lpString1, sbyte* lpString2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetTempPathA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern uint GetTempPathA(uint nBufferLength, sbyte* lpBuffer);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessageA", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern int SendMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsWindow", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    public unsafe static extern int IsWindow(HWND__* hWnd);

    /// <summary>
    /// Passing -1 as the page index makes ConvertFile write every page; pnCount receives the
    /// document's page count and may be null.
    /// </summary>
    internal unsafe static int SaveAsFile(sbyte* szSrcFileName, sbyte* szDestPath, sbyte* szDestName, int nType, int* pnCount)
    {
        return ConvertFile(szSrcFileName, szDestPath, szDestName, nType, -1, pnCount);
    }
    
    /// <summary>
    /// Prints straight from the file to the named printer, so the document shown in the viewer
    /// plays no part and is left as it was.
    /// </summary>
    internal unsafe static int PrintXPS(sbyte* szFileName, sbyte* szPrinterName)
    {
        return Print(szFileName, szPrinterName);
    }
    
    /// <summary>
    /// Sets the record's window handle and page count to zero without creating a window.
    /// </summary>
    internal unsafe static CPMXpsWnd* WndConstruct(CPMXpsWnd* self)
    {
      self->hWnd = 0;
      self->nPageCount = 0;
      return self;
    }
    
    /// <summary>
    /// Creates the hosted window at once and stores its handle in the record; the page count starts
    /// at zero.
    /// </summary>
    internal unsafe static CPMXpsWnd* WndConstruct(
      CPMXpsWnd* self,
      int x,
      int y,
      int nWidth,
      int nHeight,
      HWND__* hParentWnd)
    {
      self->hWnd = (int) GetHwnd(hParentWnd, x, y, nWidth, nHeight);
      self->nPageCount = 0;
      return self;
    }
    
    /// <summary>
    /// Only the window is destroyed; the handle stays in the record, and the shared page and any
    /// open document or annotation file are not released here.
    /// </summary>
    internal unsafe static void WndDestruct(CPMXpsWnd* self) => DestroyWindow((HWND__*) self->hWnd);
    
    internal unsafe static int WndCreate(
      CPMXpsWnd* self,
      int x,
      int y,
      int nWidth,
      int nHeight,
      HWND__* hParentWnd)
    {
      // A window is created only when the record has none, so a repeated call with a live handle
      // returns 1 and changes nothing. A failed creation stores 0, so a later call tries again.
      if (self->hWnd == 0)
      {
        HWND__* hWnd = GetHwnd(hParentWnd, x, y, nWidth, nHeight);
        self->hWnd = (int) hWnd;
        if (hWnd == null)
          return 0;
      }
      return 1;
    }
    
    internal unsafe static int WndGetPageCount(CPMXpsWnd* self) => self->nPageCount;
    
    /// <summary>
    /// An empty path, or a file that cannot be loaded, returns 0 before anything is copied, so the
    /// stored path keeps naming the document that is shown.
    /// </summary>
    internal unsafe static int WndViewFile(CPMXpsWnd* self, sbyte* szFilePathName)
    {
      if (lstrlenA(szFilePathName) == 0)
        return 0;
      // On success ViewFile writes the page count straight into the record's field; on failure the
      // earlier count stays.
      if (ViewFile(szFilePathName, &self->nPageCount) == 0)
        return 0;
      // The path is copied only after a successful load, so the comparison in WndPrint always
      // matches the document that is shown.
      lstrcpyA(self->szFilePathName, szFilePathName);
      return 1;
    }
    
    /// <summary>
    /// The file is reloaded only when a non-empty name differs from the stored path, and the
    /// comparison is case-sensitive. An empty name prints whatever document is already shown. A file
    /// that cannot be loaded returns 0 without printing and leaves the stored path as it was.
    /// </summary>
    internal unsafe static int WndPrint(CPMXpsWnd* self, sbyte* szFilePathName)
    {
      if (lstrcmpA(szFilePathName, self->szFilePathName) != 0 && lstrlenA(szFilePathName) != 0)
      {
        if (WndViewFile(self, szFilePathName) == 0)
          return 0;
      }
      // Printing goes through the viewer's own print command, so no printer name is involved here,
      // unlike PrintXPS.
      return PrintFile();
    }
    
    internal unsafe static void WndClose(CPMXpsWnd* self) => CloseDoc();
    
    /// <summary>
    /// The annotation path is kept in the record and is passed on from there rather than from the
    /// caller's buffer.
    /// </summary>
    internal unsafe static void WndStartAnnot(CPMXpsWnd* self, sbyte* szAnnotPathName)
    {
      lstrcpyA(self->szAnnotPathName, szAnnotPathName);
      StartAnnot(self->szAnnotPathName);
    }
    
    internal unsafe static void WndPauseAnnot(CPMXpsWnd* self) => PauseAnnot();
    
    /// <summary>
    /// Unlike WndStartAnnot, this passes the caller's buffer straight on and does not update the
    /// stored annotation path.
    /// </summary>
    internal unsafe static void WndRestartAnnot(CPMXpsWnd* self, sbyte* szAnnotPathName) => RestartAnnot(szAnnotPathName);
    
    internal unsafe static int WndIsShowAnnot(CPMXpsWnd* self) => IsShowAnnot();
    
    internal unsafe static void WndAddAnnot(CPMXpsWnd* self, int nType) => AddAnnot(nType);
    
    internal unsafe static void WndClearAnnot(CPMXpsWnd* self, int nType) => ClearAnnot(nType);
    
    internal unsafe static int WndIsExistAnnot(CPMXpsWnd* self, int nType) => IsExistAnnot(nType);
    
    internal unsafe static int WndIsExistAnnot(CPMXpsWnd* self, sbyte* szAnnoPath) => IsExistAnnot(szAnnoPath);
    
    internal unsafe static int WndIsExistAnnot(CPMXpsWnd* self) => IsExistAnnot();
    
    internal unsafe static void WndResize(CPMXpsWnd* self, int cx, int cy) => ResizeView(cx, cy);
    
    internal unsafe static void WndZoom(CPMXpsWnd* self, int bIncrease)
    {
      // Any nonzero flag zooms in and zero zooms out, by the viewer's own step.
      if (bIncrease != 0)
        ZoomInView();
      else
        ZoomOutView();
    }
    
    internal unsafe static void WndSetZoom(CPMXpsWnd* self, int nFactor)
    {
      // The factor becomes a percentage. A positive factor multiplies, so 2 gives 200. A negative
      // factor divides with integer division, so -2 gives 50 and -3 gives 33. Zero keeps 100.
      int factor = 100;
      if (nFactor > 0)
        factor = nFactor * 100;
      else if (nFactor < 0)
        factor = -100 / nFactor;
      SetZoomView(factor);
    }
    
    internal unsafe static void WndFind(CPMXpsWnd* self) => Find();
    
    /// <summary>
    /// Creates the child window "AvPage" at x, y in the parent window, hosts in it a new page whose
    /// toolbar commands go to the parent, and returns the child window's handle. The window sizes
    /// itself to the page, so a later ResizeView resizes the window too.
    /// </summary>
    internal unsafe static HWND__* GetHwnd(HWND__* hParentWnd, int x, int y, int nWidth, int nHeight)
    {
      HwndSourceParameters parameters = new HwndSourceParameters("AvPage", nWidth, nHeight);
      parameters.PositionX = x;
      parameters.PositionY = y;
      parameters.ParentWindow = (IntPtr) hParentWnd;
      parameters.WindowStyle = 0x50000000;  // WS_CHILD | WS_VISIBLE
      // Each call replaces the shared source and page. A window made earlier stays on screen, but
      // the helpers no longer reach its page.
      AvPageHost.source = new HwndSource(parameters);
      AvPageHost.hostedPage = new AvPage(new AvCmdAction(hParentWnd));
      // The page is sized before SizeToContent and RootVisual are set, so the window takes its
      // first size from these width and height values.
      ResizeView(nWidth, nHeight);
      AvPageHost.source.SizeToContent = SizeToContent.WidthAndHeight;
      AvPageHost.source.RootVisual = AvPageHost.hostedPage;
      return (HWND__*) AvPageHost.source.Handle.ToPointer();
    }
    
    internal static void ResizeView(int nWidth, int nHeight)
    {
      // Width and height are set in the page's device-independent units; because the source sizes
      // to its content, the host window follows.
      AvPageHost.hostedPage.Width = nWidth;
      AvPageHost.hostedPage.Height = nHeight;
    }
    
    internal static void ZoomInView() => AvPageHost.hostedPage.XpsDocumentViewer.IncreaseZoom();
    
    internal static void ZoomOutView() => AvPageHost.hostedPage.XpsDocumentViewer.DecreaseZoom();
    
    /// <summary>
    /// The viewer's Zoom is a percentage, so 100 shows the page at its natural size.
    /// </summary>
    internal static void SetZoomView(int nFactor) => AvPageHost.hostedPage.XpsDocumentViewer.Zoom = nFactor;
    
    internal unsafe static PrintQueue GetPrintQueue(sbyte* szPrinterName)
    {
      string printerName = new string(szPrinterName);
      // Queues come from the local print server. The first one whose FullName equals the given
      // name, ignoring case, is used, and null is returned when none matches.
      foreach (PrintQueue printQueue in new LocalPrintServer().GetPrintQueues())
      {
        if (string.Compare(printerName, printQueue.FullName, true) == 0)
          return printQueue;
      }
      return null;
    }
    
    internal unsafe static int Print(sbyte* szFileName, sbyte* szPrinterName)
    {
      string str = new string(szFileName);
      XpsDocument xpsDocument = null;
      try
      {
        // The package is opened read-only and uncompressed, separately from any document the
        // viewer holds.
        xpsDocument = new XpsDocument(str, FileAccess.Read, CompressionOption.NotCompressed);
        FixedDocumentSequence fixedDocumentSequence = xpsDocument.GetFixedDocumentSequence();
        PrintQueue printQueue = GetPrintQueue(szPrinterName);
        // A printer name that matches no queue prints nothing, and the function still returns 1.
        if (printQueue != null)
          PrintQueue.CreateXpsDocumentWriter(printQueue).Write(fixedDocumentSequence);
      }
      catch (Exception ex)
      {
        // The package is closed on both the failure path and the success path, so the file is not
        // left locked.
        if (xpsDocument != null)
          xpsDocument.Close();
        return 0;
      }
      if (xpsDocument != null)
        xpsDocument.Close();
      return 1;
    }
    
    internal static int PrintFile()
    {
      try
      {
        // The viewer's Print command opens the print dialog for the document it shows. Any
        // exception, for example when no document is loaded, becomes 0.
        AvPageHost.hostedPage.XpsDocumentViewer.Print();
      }
      catch (Exception ex)
      {
        return 0;
      }
      return 1;
    }
    
    internal static void Find() => AvPageHost.hostedPage.XpsDocumentViewer.Find();
    
    /// <summary>
    /// The viewer's zoom goes back to 100 on each load, so a zoom set for an earlier file does not
    /// carry over. The earlier document is closed once the new one is shown.
    /// </summary>
    internal unsafe static int ViewFile(sbyte* szFilePathName, int* nCount)
    {
      try
      {
        string path = new string(szFilePathName);
        XpsDocument oldDoc = AvPageHost.hostedPage.XpsDoc;
        // If opening the new file throws, XpsDoc still refers to the earlier document, the viewer
        // is unchanged and 0 is returned.
        AvPageHost.hostedPage.XpsDoc = new XpsDocument(path, FileAccess.Read);
        FixedDocumentSequence fixedDocumentSequence = AvPageHost.hostedPage.XpsDoc.GetFixedDocumentSequence();
        AvPageHost.hostedPage.XpsDocumentViewer.Document = fixedDocumentSequence;
        if (oldDoc != null)
          oldDoc.Close();
        *nCount = fixedDocumentSequence.DocumentPaginator.PageCount;
        AvPageHost.hostedPage.XpsDocumentViewer.Zoom = 100.0;
        AvPageHost.hostedPage.XpsDocumentViewer.Focus();
      }
      catch (Exception ex)
      {
        return 0;
      }
      return 1;
    }
    
    internal static void CloseDoc()
    {
      // Annotations are stopped first, so their store is flushed and the service is disabled while
      // the document is still attached.
      StopAnnot();
      // The document is detached from the viewer before its package is closed, and XpsDoc is then
      // set to null so the next ViewFile has no earlier document to close.
      AvPageHost.hostedPage.XpsDocumentViewer.Document = null;
      XpsDocument xpsDoc = AvPageHost.hostedPage.XpsDoc;
      if (xpsDoc != null)
        xpsDoc.Close();
      AvPageHost.hostedPage.XpsDoc = null;
    }
    
    internal unsafe static int ConvertFile(
      sbyte* szSrcPathName,
      sbyte* szDestPath,
      sbyte* szDestName,
      int nType,
      int nIndex,
      int* pnCount)
    {
      string str = new string(szSrcPathName);
      XpsDocument xpsDocument = null;
      try
      {
        // A separate read-only copy of the source file is opened, so the viewer's document is
        // never used.
        xpsDocument = new XpsDocument(str, FileAccess.Read);
        FixedDocumentSequence fixedDocumentSequence = xpsDocument.GetFixedDocumentSequence();
        int pageCount = fixedDocumentSequence.DocumentPaginator.PageCount;
        if (pnCount != null)
          *pnCount = pageCount;
        // An out-of-range index falls back to -1, which means all pages. With 3 pages, an index of
        // 5 or -4 writes pages 0, 1 and 2.
        if (nIndex >= pageCount || nIndex < -1)
          nIndex = -1;
        if (nIndex != -1)
          ConvertPage(fixedDocumentSequence, szDestPath, szDestName, nType, nIndex, pageCount);
        else
        {
          // Pages are written in order. If one throws, the pages before it stay on disk while the
          // function returns 0, and the finally block still closes the package.
          for (int nPageIndex = 0; nPageIndex < pageCount; ++nPageIndex)
            ConvertPage(fixedDocumentSequence, szDestPath, szDestName, nType, nPageIndex, pageCount);
        }
      }
      catch (Exception ex)
      {
        return 0;
      }
      finally
      {
        if (xpsDocument != null)
          xpsDocument.Close();
      }
      return 1;
    }
    
    internal unsafe static int ConvertPage(
      FixedDocumentSequence docSeq,
      sbyte* szDestPath,
      sbyte* szDestName,
      int nType,
      int nIndex,
      int nTotalCount)
    {
      // Indexes past the last page write nothing and return 0.
      if (nIndex >= nTotalCount)
        return 0;
      string str = new string(szDestPath);
      DocumentPage page = docSeq.DocumentPaginator.GetPage(nIndex);
      // The page size is in 1/96-inch units and the bitmap is rendered at 96 DPI, so there is one
      // pixel per unit. A letter-size page, 8.5 by 11 inches, becomes 816 by 1056 pixels, with
      // fractions truncated.
      RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int) page.Size.Width, (int) page.Size.Height, 96.0, 96.0, PixelFormats.Default);
      renderTargetBitmap.Render(page.Visual);
      BitmapEncoder bitmapEncoder;
      string ext;
      // Types 3, 5 and 6 give TIFF with no compression, CCITT group 3 and CCITT group 4; 8 gives
      // JPEG, 12 PNG and 14 GIF. Any other value writes a BMP.
      switch (nType)
      {
        case 3:
          TiffBitmapEncoder tiffBitmapEncoder = new TiffBitmapEncoder();
          tiffBitmapEncoder.Compression = TiffCompressOption.None;
          ext = ".tif";
          bitmapEncoder = tiffBitmapEncoder;
          break;
        case 5:
          TiffBitmapEncoder tiffBitmapEncoder1 = new TiffBitmapEncoder();
          tiffBitmapEncoder1.Compression = TiffCompressOption.Ccitt3;
          ext = ".tif";
          bitmapEncoder = tiffBitmapEncoder1;
          break;
        case 6:
          TiffBitmapEncoder tiffBitmapEncoder2 = new TiffBitmapEncoder();
          tiffBitmapEncoder2.Compression = TiffCompressOption.Ccitt4;
          ext = ".tif";
          bitmapEncoder = tiffBitmapEncoder2;
          break;
        case 8:
          bitmapEncoder = new JpegBitmapEncoder();
          ext = ".jpg";
          break;
        case 12:
          bitmapEncoder = new PngBitmapEncoder();
          ext = ".png";
          break;
        case 14:
          bitmapEncoder = new GifBitmapEncoder();
          ext = ".gif";
          break;
        default:
          bitmapEncoder = new BmpBitmapEncoder();
          ext = ".bmp";
          break;
      }
      bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
      // The destination path is joined to the name as given, with no separator added. With the
      // name "doc", a single-page document gives path+"doc.png", while a three-page one gives
      // path+"doc_0.png" to path+"doc_2.png". With an empty name the result is path+"_Page2.png".
      if (lstrlenA(szDestName) != 0)
      {
        string szName = new string(szDestName);
        str = nTotalCount <= 1 ? str + szName + ext : str + szName + "_" + nIndex.ToString() + ext;
      }
      else
        str = str + "_Page" + nIndex.ToString() + ext;
      // FileMode.Create replaces any existing file of that name.
      FileStream fileStream = new FileStream(str, FileMode.Create, FileAccess.Write);
      try
      {
        // The stream is closed even if encoding fails; the exception then reaches ConvertFile,
        // which returns 0.
        bitmapEncoder.Save(fileStream);
      }
      finally
      {
        fileStream.Close();
      }
      return 1;
    }
    
    internal static void AddAnnot(int nType)
    {
      AnnotationService annotService = AvPageHost.hostedPage.AnnotService;
      // Without a service, which exists only after StartAnnot or RestartAnnot, nothing is added.
      if (annotService == null)
        return;
      try
      {
        // Type 1 adds a yellow highlight, 2 an ink sticky note and 3 a text sticky note, all with
        // the same author string, for the current selection. Any other value does nothing.
        switch (nType)
        {
          case 1:
            AnnotationHelper.CreateHighlightForSelection(annotService, "RenvoRia", Brushes.Yellow);
            break;
          case 2:
            AnnotationHelper.CreateInkStickyNoteForSelection(annotService, "RenvoRia");
            break;
          case 3:
            AnnotationHelper.CreateTextStickyNoteForSelection(annotService, "RenvoRia");
            break;
        }
      }
      catch (Exception ex)
      {
      }
    }
    
    internal static void ClearAnnot(int nType)
    {
      AnnotationService annotService = AvPageHost.hostedPage.AnnotService;
      if (annotService == null)
        return;
      try
      {
        // The type codes match AddAnnot; only annotations on the current selection are removed,
        // and exceptions are swallowed as in AddAnnot.
        switch (nType)
        {
          case 1:
            AnnotationHelper.ClearHighlightsForSelection(annotService);
            break;
          case 2:
            AnnotationHelper.DeleteInkStickyNotesForSelection(annotService);
            break;
          case 3:
            AnnotationHelper.DeleteTextStickyNotesForSelection(annotService);
            break;
        }
      }
      catch (Exception ex)
      {
      }
    }
    
    /// <summary>
    /// StopAnnot first flushes and closes an earlier store and stream and disables the service,
    /// because a service can be enabled against only one store. The file is opened or created for
    /// read and write.
    /// </summary>
    internal unsafe static void StartAnnot(sbyte* szAnnotPath)
    {
      string szFile = new string(szAnnotPath);
      StopAnnot();
      // The service is created once for the viewer and reused across later starts and restarts.
      if (AvPageHost.hostedPage.AnnotService == null)
        AvPageHost.hostedPage.AnnotService = new AnnotationService(AvPageHost.hostedPage.XpsDocumentViewer);
      try
      {
        // OpenOrCreate keeps annotations already in the file. A failure in any step is swallowed,
        // so callers can learn of it only through IsShowAnnot.
        AvPageHost.hostedPage.AnnotStream = new FileStream(szFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        AvPageHost.hostedPage.AnnotStore = new XmlStreamStore(AvPageHost.hostedPage.AnnotStream);
        AvPageHost.hostedPage.AnnotService.Enable(AvPageHost.hostedPage.AnnotStore);
      }
      catch (Exception ex)
      {
      }
    }
    
    internal static void StopAnnot()
    {
      AnnotationService annotService = AvPageHost.hostedPage.AnnotService;
      XmlStreamStore annotStore = AvPageHost.hostedPage.AnnotStore;
      FileStream annotStream = AvPageHost.hostedPage.AnnotStream;
      // The store is flushed and disposed before its stream is flushed and closed, so the store's
      // content is written before the file is released.
      if (annotStore != null)
      {
        annotStore.Flush();
        annotStore.Dispose();
        annotStream.Flush();
        // The length is read before Close, because a closed stream can no longer report it.
        long length = annotStream.Length;
        annotStream.Close();
        // A file that ends up empty is deleted, so starting annotations and then stopping without
        // any saved data leaves no file behind.
        if (length == 0L)
          File.Delete(annotStream.Name);
        AvPageHost.hostedPage.AnnotStore = null;
        AvPageHost.hostedPage.AnnotStream = null;
      }
      // The service is disabled only when it exists and is enabled; the service object itself is
      // kept for reuse.
      if (annotService == null || !annotService.IsEnabled)
        return;
      annotService.Disable();
    }
    
    internal static void PauseAnnot()
    {
      AnnotationService annotService = AvPageHost.hostedPage.AnnotService;
      XmlStreamStore annotStore = AvPageHost.hostedPage.AnnotStore;
      FileStream annotStream = AvPageHost.hostedPage.AnnotStream;
      // Pausing flushes the store and stream but keeps both open, so RestartAnnot can enable the
      // same store again.
      if (annotStore != null)
      {
        annotStore.Flush();
        annotStream.Flush();
      }
      // Only the service is disabled; the store and stream fields stay set.
      if (annotService == null || !annotService.IsEnabled)
        return;
      annotService.Disable();
    }
    
    internal unsafe static void RestartAnnot(sbyte* szAnnotPath)
    {
      string szFile = new string(szAnnotPath);
      if (AvPageHost.hostedPage.AnnotService == null)
        AvPageHost.hostedPage.AnnotService = new AnnotationService(AvPageHost.hostedPage.XpsDocumentViewer);
      // An already enabled service is left alone, and the path is ignored.
      if (AvPageHost.hostedPage.AnnotService.IsEnabled)
        return;
      try
      {
        // The path is used only when no stream is open. After PauseAnnot, a restart with any path
        // enables the paused file again; after StopAnnot it opens the given one.
        if (AvPageHost.hostedPage.AnnotStream == null)
          AvPageHost.hostedPage.AnnotStream = new FileStream(szFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        if (AvPageHost.hostedPage.AnnotStore == null)
          AvPageHost.hostedPage.AnnotStore = new XmlStreamStore(AvPageHost.hostedPage.AnnotStream);
        AvPageHost.hostedPage.AnnotService.Enable(AvPageHost.hostedPage.AnnotStore);
      }
      catch (Exception ex)
      {
      }
    }
    
    internal static int IsShowAnnot()
    {
      int num = 0;
      AnnotationService annotService = AvPageHost.hostedPage.AnnotService;
      // Annotations count as shown only when a store and a stream are both open and the service is
      // enabled; any missing piece gives 0.
      if (AvPageHost.hostedPage.AnnotStore != null && AvPageHost.hostedPage.AnnotStream != null && annotService != null && annotService.IsEnabled)
        num = 1;
      return num;
    }
    
    internal static int IsExistAnnot(int nType)
    {
      string str = null;
      XmlStreamStore annotStore = AvPageHost.hostedPage.AnnotStore;
      // Codes 1, 2 and 3 map to the same kinds that AddAnnot creates.
      switch (nType)
      {
        case 1:
          str = "Highlight";
          break;
        case 2:
          str = "InkStickyNote";
          break;
        case 3:
          str = "TextStickyNote";
          break;
      }
      if (annotStore != null)
      {
        foreach (Annotation annotation in annotStore.GetAnnotations())
        {
          XmlQualifiedName annotationType = annotation.AnnotationType;
          // Only the local part of the annotation's type name is compared, so the namespace is
          // ignored; the first match returns 1.
          if (str.Equals(annotationType.Name))
            return 1;
        }
      }
      return 0;
    }
    
    internal unsafe static int IsExistAnnot(sbyte* szAnnoPath)
    {
      string szFile = new string(szAnnoPath);
      FileStream fileStream = null;
      XmlStreamStore xmlStreamStore = null;
      int num = 0;
      try
      {
        // The file is opened read-only with its own stream and store, separately from any store in
        // use. A missing or unreadable file throws, which gives 0.
        fileStream = new FileStream(szFile, FileMode.Open, FileAccess.Read);
        xmlStreamStore = new XmlStreamStore(fileStream);
        if (xmlStreamStore != null)
          num = xmlStreamStore.GetAnnotations().Count > 0 ? 1 : 0;
      }
      catch (Exception ex)
      {
        return 0;
      }
      finally
      {
        // The finally block runs on the exception path too, so the store and stream are released
        // before 0 is returned.
        if (xmlStreamStore != null)
          xmlStreamStore.Dispose();
        if (fileStream != null)
          fileStream.Close();
      }
      return num;
    }
    
    internal static int IsExistAnnot()
    {
      XmlStreamStore annotStore = AvPageHost.hostedPage.AnnotStore;
      bool flag = false;
      // Only the store that is currently open is checked; with no store the answer is 0.
      if (annotStore != null)
        flag = annotStore.GetAnnotations().Count > 0;
      return flag ? 1 : 0;
    }
}
