/*
 * Shows a dialog with a title and a message. The optional callback given to the constructor runs
 * only when the confirm button is clicked, and every button routed here closes the window.
 */
using GameBox.Utils;
using System.Windows;
using System.Windows.Controls;

namespace GameBox
{
    public partial class GameInfoDialogWindow : Window
    {
        public FinishDelegate finishDelegate;

        public GameInfoDialogWindow(string title, string message, FinishDelegate func = null)
        {
            InitializeComponent();
            this.finishDelegate = func;
            GameResource.autoDirection(this);
           
            this.titleTextBlock.Text = title;
            this.contentTextBlock.Text = message;
        }

        private void dialogButtonClick(object sender, RoutedEventArgs e)
        {
            // Any other sender closes the dialog without calling finishDelegate.
            if (sender == confirmButton)
            {
                if (finishDelegate != null)
                    finishDelegate();
            }
            Close();
        }

        public delegate void FinishDelegate();

    }
}
