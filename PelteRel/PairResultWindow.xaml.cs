/*
 * Shows the outcome of a device pairing attempt and routes the user onward from it. The caller
 * sets PairResult and ProductName before showing the window, and Window_Loaded reads both once to
 * fill the labels and, on success, choose a device picture. On failure the main button is
 * relabelled Retry, and Closebtn_Click then opens a new DevPairingWindow for the same product
 * before closing this one. The back button opens a fresh MainWindow instead, and the rest of the
 * handlers swap the cursor or close the window.
 */
using PelteRel.Res;
using SharpVectors.Converters;
using System;
using System.Windows;
using System.Windows.Input;

namespace PelteRel
{
    public partial class PairResultWindow : System.Windows.Window
    {
        /// <summary>
        /// Read in Window_Loaded and Closebtn_Click, so it must be set before the window is shown;
        /// a later change does not refresh the labels.
        /// </summary>
        public bool PairResult { get; set; }
        /// <summary>
        /// Compared by exact string equality against StrResource values, so a name that differs in
        /// case or spacing matches no model.
        /// </summary>
        public string ProductName { get; set; }

        public PairResultWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hand on enter and arrow on leave make the label look clickable; the mouse-down handler
        /// below closes the window.
        /// </summary>
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Title here must be a XAML-named element that hides the window's string Title
            // property, since it is given Content.
            this.Title.Content = ProductName;
            if (PairResult)
            {
                // Only the first equal name sets the picture: for example, a ProductName equal to
                // StrResource.nagapro loads Home/nagapro.png, and a name matching no branch keeps
                // whatever image devpic already has.
                if (ProductName == (StrResource.viperultimate))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/viperultimate.png", UriKind.Relative));
                else if (ProductName == (StrResource.nagapro))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/nagapro.png", UriKind.Relative));
                else if (ProductName == (StrResource.orochiv2))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/OrochiV2.png", UriKind.Relative));
                else if (ProductName == (StrResource.basiliskultimate))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/basiliskultimate.png", UriKind.Relative));
                else if (ProductName == (StrResource.basiliskxhyperspeed))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/basiliskxhyperspeed.png", UriKind.Relative));
                else if (ProductName == (StrResource.dav2pro))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/dav2pro.png", UriKind.Relative));
                else if (ProductName == (StrResource.DAV2X))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/DAV2X.png", UriKind.Relative));
                else if (ProductName == (StrResource.viperminisignatureedition))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/ViperV2Mini_SignatureEdition.png", UriKind.Relative));
                else if (ProductName == (StrResource.DeathAdderV3Pro))
                {
                    // This is the only model that also replaces the description text, uppercased;
                    // the others keep the description from the markup.
                    this.lb_Description.Content = StrResource.dav3proDescription.ToUpper();
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/DeathAdderV3Pro.png", UriKind.Relative));
                }
                else if (ProductName == (StrResource.ViperV3Pro))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/ViperV3Pro.png", UriKind.Relative));
                else if (ProductName == (StrResource.DeathAdderV4Pro))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/DeathAdderV4Pro.png", UriKind.Relative));
                else if (ProductName == (StrResource.boomslang20thAnniversaryEdition))
                    this.devpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Home/Boomslang20thAnniversaryEdition.png", UriKind.Relative));
                // The success texts are set whether or not a picture branch matched.
                this.pairingresult.Content = StrResource.pairsuccess;
                this.message.Content = StrResource.messageafterupdate;
            }
            else
            {
                this.pairingresult.Content = StrResource.pairfail;
                this.message.Content = StrResource.strretry;
                // The Retry caption pairs with the failure branch of Closebtn_Click, which reopens
                // pairing instead of just closing.
                this.Closebtn.Content = StrResource.Retry.ToUpper();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove lets the borderless window be dragged from any point that does not handle
            // the left button itself.
            this.DragMove();
        }

        private void backbtn_Click(object sender, RoutedEventArgs e)
        {
            // A new MainWindow is created each time and shown before this window closes, so under
            // WPF's default OnLastWindowClose shutdown mode the application does not exit in
            // between.
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();

            this.Close();
        }

        private void Closebtn_Click(object sender, RoutedEventArgs e)
        {
            // A successful pairing only closes the window and opens nothing else.
            if (PairResult)
                this.Close();
            else
            {
                DevPairingWindow devpairingwindow = new DevPairingWindow();
                devpairingwindow.ProductName = ProductName;
                // These eight models are reopened with WirelessDev false and every other model with
                // true, so a new model added here also needs a decision on this list.
                if (ProductName == StrResource.viperultimate || ProductName == StrResource.nagapro || ProductName == StrResource.basiliskultimate ||
                    ProductName == StrResource.dav2pro || ProductName == StrResource.viperminisignatureedition ||
                    ProductName == StrResource.DeathAdderV3Pro || ProductName == StrResource.ViperV3Pro || ProductName == StrResource.DeathAdderV4Pro)
                    devpairingwindow.WirelessDev = false;
                else
                    devpairingwindow.WirelessDev = true;
                // The new window is shown before Close for the same reason as in backbtn_Click.
                devpairingwindow.Show();
                this.Close();
            }
        }

        private void backbtn_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void backbtn_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// The preview event fires on mouse down, so the window closes before any Click could be
        /// raised.
        /// </summary>
        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btnClose_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return closes the window; every other key passes on unchanged.
            if (e.Key == Key.Return)
                this.Close();
        }
    }
}
