using System.Windows.Input;

namespace AvalonPage
{
    /// <summary>
    /// Handlers for the viewer's toolbar commands; AvPage binds each button to one of them.
    /// </summary>
    public abstract class CCmdAction
    {
        /// <summary>Handles the Thumbnails button.</summary>
        public abstract void SwitchThumbExecuted(object sender, ExecutedRoutedEventArgs e);

        /// <summary>Handles the Save As button.</summary>
        public abstract void SaveAsExecuted(object sender, ExecutedRoutedEventArgs e);

        /// <summary>Handles the Add Audio button.</summary>
        public abstract void AddAudioExecuted(object sender, ExecutedRoutedEventArgs e);

        /// <summary>Handles the Delete Audio button.</summary>
        public abstract void DeleteAudioExecuted(object sender, ExecutedRoutedEventArgs e);

        /// <summary>Handles the Play Audio button.</summary>
        public abstract void PlayAudioExecuted(object sender, ExecutedRoutedEventArgs e);

        /// <summary>Handles the Properties button.</summary>
        public abstract void PropertiesExecuted(object sender, ExecutedRoutedEventArgs e);
    }
}
