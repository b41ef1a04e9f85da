using System.IO;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Xps.Packaging;

namespace AvalonPage
{
    /// <summary>
    /// The hosted page: a toolbar whose buttons run the command action's handlers, above a
    /// document viewer that fills the rest, with the open document and its annotation store.
    /// </summary>
    public class AvPage : Page
    {
        /// <summary>The viewer that shows the open document.</summary>
        public DocumentViewer XpsDocumentViewer { get; }

        /// <summary>The document shown in the viewer, or null when none is open.</summary>
        public XpsDocument XpsDoc { get; set; }

        /// <summary>The annotation service on the viewer, made when annotations first start.</summary>
        public AnnotationService AnnotService { get; set; }

        /// <summary>The annotation store bound to the service.</summary>
        public XmlStreamStore AnnotStore { get; set; }

        /// <summary>The annotation file the store reads and writes.</summary>
        public FileStream AnnotStream { get; set; }

        /// <summary>The action whose handlers the toolbar buttons run.</summary>
        public CCmdAction CmdAction { get; }

        /// <summary>
        /// Lays out the toolbar on top and the viewer below it, and binds each button to its handler.
        /// </summary>
        public AvPage(CCmdAction cmdAction)
        {
            CmdAction = cmdAction;
            XpsDocumentViewer = new DocumentViewer();
            ToolBar toolBar = new ToolBar();
            AddButton(toolBar, "Thumbnails", cmdAction.SwitchThumbExecuted);
            AddButton(toolBar, "Save As", cmdAction.SaveAsExecuted);
            AddButton(toolBar, "Add Audio", cmdAction.AddAudioExecuted);
            AddButton(toolBar, "Delete Audio", cmdAction.DeleteAudioExecuted);
            AddButton(toolBar, "Play Audio", cmdAction.PlayAudioExecuted);
            AddButton(toolBar, "Properties", cmdAction.PropertiesExecuted);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            panel.Children.Add(toolBar);
            panel.Children.Add(XpsDocumentViewer);
            Content = panel;
        }

        /// <summary>
        /// Adds a button with the given label whose new command the page binds to the handler.
        /// </summary>
        private void AddButton(ToolBar toolBar, string label, ExecutedRoutedEventHandler handler)
        {
            RoutedCommand command = new RoutedCommand(label, typeof(AvPage));
            CommandBindings.Add(new CommandBinding(command, handler));
            toolBar.Items.Add(new Button { Content = label, Command = command });
        }
    }
}
