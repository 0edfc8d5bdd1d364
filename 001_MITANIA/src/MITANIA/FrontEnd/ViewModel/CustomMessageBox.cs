/*
 * Builds and shows a modal WPF window straight from its constructor, so constructing the object
 * blocks until the user closes the window. The static field i picks the text: 1 gives the
 * trial-limit message, and any other value gives the expired message. The text is followed by a
 * hyperlink whose command opens the purchase page with Process.Start, and then by contact lines.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Forms;



namespace MITANIA.FrontEnd.ViewModel
{
    public class CustomMessageBox
    {
        /// <summary>
        /// Shared by every instance; the caller must set it before construction because the message
        /// is chosen inside the constructor.
        /// </summary>
        public static int i;
        public CustomMessageBox()
        {
            Window window = new Window();
            window.ResizeMode = ResizeMode.NoResize;
            window.Width = 450;
            window.Height = 150;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Padding = new Thickness(20);

            DockPanel dp = new DockPanel();
            TextBlock textblock = new TextBlock();
            Paragraph p = new Paragraph();
            string message = "Your trial version has expired. To purchase please";
            // Only exactly 1 selects this text; 0 and any other value keep the expired message.
            if(i == 1 )
                message = "You are using a trial version and can print only upto 50 cards" + System.Environment.NewLine + " To purchase please";

            Run run = new Run(message);
            Run run1 = new Run(System.Environment.NewLine + "OR" + System.Environment.NewLine + " please email to info@store.example " + System.Environment.NewLine + "OR " + System.Environment.NewLine + "Call : +971 4 000 0000");
            Hyperlink hyperLink = new Hyperlink(new Run(" Click here"));
            // The link carries both a command and a NavigateUri. The command runs onCmdClick,
            // which opens the same page through Process.Start.
            hyperLink.Command = ClickCmd;
            hyperLink.NavigateUri = new System.Uri("http://store.example/register.php?product=lorvoto&version=elite");
            hyperLink.TargetName = "_blank";
            
            
            textblock.Inlines.Add(run);
            textblock.Inlines.Add(hyperLink);
            textblock.Inlines.Add(run1);
            textblock.Padding = new Thickness(20);
            dp.Children.Add(textblock);
            window.Content = dp;

            System.Windows.Forms.Button okbtn = new System.Windows.Forms.Button();
            okbtn.Text = "OK";
            StackPanel st = new StackPanel();

            // ShowDialog runs a nested message loop, so the constructor does not return until the
            // window is closed.
            window.ShowDialog();
        }

        public ICommand ClickCmd
        {
            get
            {
                return new RelayCommand(
                  param => onCmdClick()
                );
            }
        }

        private void onCmdClick()
        {
            Process.Start("http://store.example/register.php?product=lorvoto&version=elite");
        }
    }
}
