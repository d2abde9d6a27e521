/*
 * Guides the user through pairing a dongle with a mouse in a borderless window. There are two
 * flows: a wired flow that waits until both devices are attached, and a wireless flow that walks
 * through removing and reattaching the dongle. Window_Loaded uses ProductName to choose the
 * pictures, instructions and VID/PIDs, checks which devices are already present, registers them
 * with the DeviceListener and attaches the timers and background workers. Window messages reach
 * the listener through the hook set in OnSourceInitialized. Its device events update dongleconn
 * and mouseconn, which updateui turns into step highlighting and the pair button's enabled state,
 * while in the wireless flow stepnum, two DispatcherTimers and pairbtn_Click move the screen
 * between its states. Pressing pair runs WiredPair or WirelessPair on a BackgroundWorker, and the
 * completion handlers either open a result window and close this one, or show a message and
 * re-enable the buttons.
 */
using static PelteRel.Common;
using DevClickCtrl;
using PelteRel.Res;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PelteRel
{
    /// <summary>
    /// Interaction logic for DevPairingWindow.xaml
    /// </summary>
    public partial class DevPairingWindow : Window
    {
        /// <summary>
        /// Must be set before the window loads, because Window_Loaded compares it with StrResource
        /// names to choose VID/PIDs, pictures and timer lengths. A name that matches none of them
        /// leaves both VID/PIDs at their default values and the step content as it was.
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// Chooses the flow. True gives the dongle-only wireless steps and WirelessPair, false
        /// gives the two-device wired steps and WiredPair. It is read in Window_Loaded, in updateui
        /// on every device event, and in pairbtn_Click, so it must be set before the window loads.
        /// </summary>
        public bool WirelessDev { get; set; }

        /// <summary>
        /// Receives every window message through WndProc and reports, through RaiseDeviceEvent, the
        /// devices registered with AddDevice in Window_Loaded.
        /// </summary>
        private DeviceListener listener = new DeviceListener();

        /// <summary>
        /// Pairing runs on these workers so the UI thread stays responsive. Their DoWork and
        /// RunWorkerCompleted handlers are attached in Window_Loaded.
        /// </summary>
        private BackgroundWorker wiredpairing = new BackgroundWorker();
        private BackgroundWorker wirelesspairing = new BackgroundWorker();

        /// <summary>
        /// Wireless flow state, described in updateui. The shown code only ever sets it to 1, 2 or
        /// 3 and never back to 0. The wired flow does not use it.
        /// </summary>
        private int stepnum = 0;
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Both IDs are set once in Window_Loaded, and only the wired products set mousevidpid.
        /// They are compared with == against event IDs and against Common fields.
        /// </summary>
        private VidPid donglevidpid;
        private VidPid mousevidpid;
        /// <summary>
        /// Current presence of each device. It is first set by the IsExist check in Window_Loaded
        /// and then kept up to date by listener events.
        /// </summary>
        private bool dongleconn = false;
        private bool mouseconn = false;
        /// <summary>
        /// step1completetimer fires 2 seconds after the dongle is removed and rewrites the wireless
        /// steps. step2completetimer enables the button after 5 or 8 seconds. Intervals and Tick
        /// handlers are set in Window_Loaded, and each Tick handler stops its own timer.
        /// </summary>
        private DispatcherTimer step1completetimer = new DispatcherTimer();
        private DispatcherTimer step2completetimer = new DispatcherTimer();

        public DevPairingWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The window handle only exists after source initialization. The hook sends
            // WM_DEVICECHANGE and other messages to the listener.
            var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            // With no HwndSource the listener is never started and no device events arrive. The
            // screen then reflects only the presence check made in Window_Loaded.
            if (source != null)
            {
                source.AddHook(WndProc);
                listener.Start(source.Handle);
            }
        }

        /// <summary>
        /// Copies the connect state of the reported device into dongleconn or mouseconn and then
        /// redraws. For example, unplugging the dongle gives IsConnected() false, which sets
        /// dongleconn to false before updateui runs.
        /// </summary>
        private void Listener_RaiseDeviceEvent(object sender, DeviceListenerEvent e)
        {
            // The dongle ID is tested first, so if both IDs were equal only dongleconn would
            // change.
            if (donglevidpid == e.GetVidPid())
            {
                if (e.IsConnected() == true)
                {
                    dongleconn = true;
                }
                else
                {
                    dongleconn = false;
                }
            }
            else if (mousevidpid == e.GetVidPid())
            {
                if (e.IsConnected() == true)
                {
                    mouseconn = true;
                }
                else
                {
                    mouseconn = false;
                }
            }

            // updateui runs for every event, even one whose VID/PID matches neither ID, in which
            // case neither flag changes.
            this.updateui();
        }

        /// <summary>
        /// Every window message is forwarded to the listener, whatever its number. This method does
        /// no filtering of its own.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            this.listener.Process(msg, wParam, lParam);
            // Messages are passed on unhandled so that normal window processing continues.
            handled = false;
            return IntPtr.Zero;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The window has no title bar, so a left-button press anywhere on it drags the window.
            // DragMove must be called while the left button is held down.
            this.DragMove();
        }

        /// <summary>
        /// The cursor is set on the whole window, so it stays a hand until MouseLeave restores the
        /// arrow.
        /// </summary>
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Closes only this window and, unlike backbtn_Click, opens no other window.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void backbtn_Click(object sender, RoutedEventArgs e)
        {
            // Going back opens a new main window before this one is closed.
            MainWindow m = new MainWindow();
            m.Show();
            this.Close();
        }

        /// <summary>
        /// Uses WirelessDev and the button's current caption to decide between moving the wireless
        /// flow to its final reconnect step and starting a pairing worker.
        /// </summary>
        private void pairbtn_Click(object sender, RoutedEventArgs e)
        {

            // The button does two jobs. In the wireless flow it first reads "Next", and pressing
            // it moves to the reconnect step. In every other case it starts pairing. The test
            // compares the label text, so the caption must stay StrResource.next until this branch
            // runs.
            if (WirelessDev && pairbtn.Content.ToString() == StrResource.next)
            {
                // State 3 tells updateui to track the dongle being plugged back in rather than
                // removed.
                stepnum = 3;
                Step1panel.Opacity = 0.35;
                step1image.StepComplete = true;
                step1image.IsSVG = false;

                // Step 1 now shows putting the mouse into pairing mode, which Timer_Tick had shown
                // in step 2. A product name that matches none of these branches keeps the step 1
                // content it already had.
                if (ProductName == StrResource.basiliskxhyperspeed)
                {
                    step1image.IsSVG = false;
                    step1image.Imagesource = new BitmapImage(new Uri("Wireless/basiliskhyperspeedpairing.png", UriKind.Relative));
                    step1message.Text = StrResource.mouseenterpairmode;
                }
                else if (ProductName == StrResource.orochiv2)
                {
                    step1image.IsSVG = false;
                    step1image.Imagesource = new BitmapImage(new Uri("Wireless/orochiv2pairing.png", UriKind.Relative));
                    step1message.Text = StrResource.orichiv2pairingstep;
                }
                else if (ProductName == StrResource.DAV2X)
                {
                    step1image.IsSVG = false;
                    step1image.Imagesource = new BitmapImage(new Uri("Wireless/DAV2Xpairing.png", UriKind.Relative));
                    step1message.Text = StrResource.DAV2XEnterPairingMode;
                }
                else if (ProductName == StrResource.boomslang20thAnniversaryEdition)
                {
                    step1image.IsSVG = false;
                    step1image.Imagesource = new BitmapImage(new Uri("Wireless/Boomslang20thAnniversaryEditionPairing.png", UriKind.Relative));
                    step1message.Text = StrResource.boomslang20thAnniversaryEditionpairingstep;
                }


                // The step labels move forward by one. After Timer_Tick they read step2/step3 and
                // become step3/step4; without it they read step1/step2 and become step2/step3.
                if (step2.Content.ToString() == StrResource.step2)
                {
                    step1.Content = StrResource.step2;
                    step2.Content = StrResource.step3;
                }
                else if (step2.Content.ToString() == StrResource.step3)
                {
                    step1.Content = StrResource.step3;
                    step2.Content = StrResource.step4;
                }

                step1image.StepComplete = true;
                Step1panel.Opacity = 0.35;

                // Only this model reconnects through a dock, so it gets the dock picture and text.
                DongleType dongle = ProductName == StrResource.boomslang20thAnniversaryEdition ? DongleType.Dock : DongleType.Normal;
                // Step 2 now shows plugging the dongle, or the dock, back in. Only the Normal and
                // Dock values are handled there.
                ConfigureWirelessLastStepUI(dongle);

                // After this caption change the next click no longer equals StrResource.next, so
                // it takes the else branch and starts wireless pairing.
                pairbtn.Content = StrResource.pair;
                // The dongle may already be plugged back in before Next is pressed, so its current
                // state is applied here. No new device event would arrive to enable the button.
                if (dongleconn == true)
                {
                    step2image.StepComplete = true;
                    Step2panel.Opacity = 0.35;
                    pairbtn.IsEnabled = true;
                    // Focus moves to the button so that pressing Enter can start pairing at once.
                    pairbtn.Focus();
                }
                else
                {
                    step2image.StepComplete = false;
                    Step2panel.Opacity = 1.0;
                    pairbtn.IsEnabled = false;
                }
            }
            else
            {
                // Both buttons stay disabled until the worker's completion handler turns them back
                // on, so pairing cannot run twice.
                this.pairbtn.IsEnabled = false;
                this.backbtn.IsEnabled = false;
                if (this.WirelessDev)
                {
                    // BackgroundWorker throws InvalidOperationException when RunWorkerAsync is
                    // called while it is busy, so the call is made only when the worker is idle.
                    if (this.wirelesspairing.IsBusy != true)
                    {
                        this.wirelesspairing.RunWorkerAsync();
                    }
                }
                else
                {
                    if (this.wiredpairing.IsBusy != true)
                    {
                        this.wiredpairing.RunWorkerAsync();
                    }
                }
            }

        }

        /// <summary>
        /// Fills only the step 2 picture and text. Any DongleType other than Normal or Dock matches
        /// no case and leaves step 2 unchanged.
        /// </summary>
        private void ConfigureWirelessLastStepUI(DongleType dongleType = DongleType.Normal)
        {
            switch (dongleType)
            {
                case DongleType.Normal:
                    step2image.IsSVG = true;
                    step2image.SVGSource = new Uri("Wired/conndongle.svg", UriKind.Relative);
                    step2message.Text = StrResource.conndongle;
                    break;
                case DongleType.Dock:
                    step2image.IsSVG = false;
                    step2image.Imagesource = new BitmapImage(new Uri("Wireless/ConnDock.png", UriKind.Relative));
                    step2message.Text = StrResource.connDock;
                    break;
            }
        }

        /// <summary>
        /// Turns the current dongleconn and mouseconn values into panel opacity, step-complete
        /// marks and the pair button's enabled state. It is called once at the end of Window_Loaded
        /// and again after every listener event.
        /// </summary>
        void updateui()
        {
            if (WirelessDev == false)
            {
                // In the wired flow, the first on-screen step is the dongle unless
                // Common.NeedSwapStep is set, in which case the mouse comes first; this must match
                // the image order chosen in ConfigureWiredUI.
                bool stepconnold = Common.NeedSwapStep ? mouseconn : dongleconn;
                bool stepconnnew = Common.NeedSwapStep ? dongleconn : mouseconn;
                // For example, with NeedSwapStep set, the mouse present and the dongle absent,
                // step 1 is dimmed to 0.35 and marked complete, step 2 stays at full opacity, and
                // pairing stays disabled.
                if (stepconnold == true)
                {
                    Step1panel.Opacity = 0.35;
                    step1image.StepComplete = true;
                }
                else
                {
                    Step1panel.Opacity = 1.0;
                    step1image.StepComplete = false;
                }
                if (stepconnnew == true)
                {
                    Step2panel.Opacity = 0.35;
                    step2image.StepComplete = true;
                }
                else
                {
                    Step2panel.Opacity = 1.0;
                    step2image.StepComplete = false;
                }
                // Pairing needs both devices, whichever order the steps are shown in.
                if (dongleconn == true && mouseconn == true)
                {
                    this.pairbtn.IsEnabled = true;
                }
                else
                {
                    this.pairbtn.IsEnabled = false;
                }
            }
            else
            {
                // Wireless flow state: 0 = start, 1 = dongle seen and waiting to be removed, 2 =
                // dongle removed and timers running, 3 = "Next" pressed and waiting for the dongle
                // or dock to be plugged back in. Only a change of dongleconn moves the state
                // forward.
                if (stepnum == 0 && dongleconn == true)
                {
                    stepnum = 1;
                    Step1panel.Opacity = 1.0;
                    Step2panel.Opacity = 1.0;
                }
                else if (stepnum == 1 && dongleconn == false)
                {
                    Step1panel.Opacity = 0.35;
                    step1image.StepComplete = true;
                    stepnum = 2;
                    step1completetimer.Start();
                }
                else if (stepnum == 0 && dongleconn == false)
                {
                    stepnum = 2;
                    Step1panel.Opacity = 1.0;
                    Step2panel.Opacity = 1.0;
                    step2completetimer.Start();
                }
                else if (stepnum == 3 && dongleconn == true)
                {
                    Step2panel.Opacity = 0.35;
                    step2image.StepComplete = true;
                    pairbtn.IsEnabled = true;
                }
                else if (stepnum == 3 && dongleconn == false)
                {
                    Step2panel.Opacity = 1.0;
                    step2image.StepComplete = false;
                    pairbtn.IsEnabled = false;
                }
            }

            // Focus goes back to the back button after every device event, including when pairing
            // has just been enabled.
            backbtn.Focus();
        }

        /// <summary>
        /// Order matters here. The VID/PIDs must be known before the presence check, before
        /// AddDevice and before the event handler is attached, and the final updateui call applies
        /// the detected state.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Wired products set up both steps through ConfigureWiredUI with their dongle type and
            // set both IDs. Wireless products set only the dongle ID, and their pictures are
            // chosen further down.
            if (ProductName == StrResource.basiliskultimate)
            {
                ConfigureWiredUI(DongleType.Normal);
                donglevidpid = Common.basiliskultimatedonglevidpid;
                mousevidpid = Common.basiliskultimatemousevidpid;
            }
            else if (ProductName == StrResource.nagapro)
            {
                ConfigureWiredUI(DongleType.Normal);
                donglevidpid = Common.nagaprodonglevidpid;
                mousevidpid = Common.nagapromousevidpid;
            }
            else if (ProductName == StrResource.dav2pro)
            {
                ConfigureWiredUI(DongleType.Normal);
                donglevidpid = Common.dav2prodonglevidpid;
                mousevidpid = Common.dav2promousevidpid;
            }
            else if (ProductName == StrResource.viperultimate)
            {
                ConfigureWiredUI(DongleType.Normal);
                donglevidpid = Common.viperultimatedonglevidpid;
                mousevidpid = Common.viperultimatemousevidpid;
            }
            else if (ProductName == StrResource.viperminisignatureedition)
            {
                ConfigureWiredUI(DongleType.HyperPolling);
                donglevidpid = Common.ViperMiniSignatureEdition_Dongle_Vidpid;
                mousevidpid = Common.ViperMiniSignatureEdition_Mouse_Vidpid;
            }
            else if (ProductName == StrResource.DeathAdderV3Pro)
            {
                // Only this product replaces the description label, shown in upper case.
                this.lb_Description.Content = StrResource.dav3proDescription.ToUpper();
                ConfigureWiredUI(DongleType.HyperPolling);
                donglevidpid = Common.DeathAdderV3Pro_Dongle_Vidpid;
                mousevidpid = Common.DeathAdderV3Pro_Mouse_Vidpid;
            }
            else if (ProductName == StrResource.ViperV3Pro)
            {
                ConfigureWiredUI(DongleType.HyperPolling);
                donglevidpid = Common.ViperV3Pro_Dongle_Vidpid;
                mousevidpid = Common.ViperV3Pro_Mouse_Vidpid;
            }
            else if(ProductName == StrResource.DeathAdderV4Pro)
            {
                ConfigureWiredUI(DongleType.Gen2);
                donglevidpid = Common.DeathAdderV4Pro_Dongle_Vidpid;
                mousevidpid = Common.DeathAdderV4Pro_Mouse_Vidpid;
            }
            else if (ProductName == StrResource.basiliskxhyperspeed)
            {
                donglevidpid = Common.basiliskxhyperspeeddonglevidpid;
            }
            else if (ProductName == StrResource.orochiv2)
            {
                donglevidpid = Common.orochiv2donglevidpid;
            }
            else if (ProductName == StrResource.DAV2X)
            {
                donglevidpid = Common.DAV2Xdonglevidpid;
            }
            else if (ProductName == StrResource.boomslang20thAnniversaryEdition)
            {
                donglevidpid = Common.Boomslang20thAnniversaryEditionDongleVidPid;
            }

            // VID and PID are stored as hex strings, so base 16 is used. If no product name
            // matched above, donglevidpid keeps its default value.
            if (Common.device.IsExist(Convert.ToUInt32(donglevidpid.GetVID(), 16), Convert.ToUInt32(donglevidpid.GetPID(), 16), null, Common.DeviceType.VENDOR) == true)
            {
                dongleconn = true;
            }
            else
            {
                dongleconn = false;
            }

            // Wireless products have no mouse VID/PID, so mouseconn stays false and only the
            // dongle is watched.
            if (WirelessDev == false)
            {
                if (Common.device.IsExist(Convert.ToUInt32(mousevidpid.GetVID(), 16), Convert.ToUInt32(mousevidpid.GetPID(), 16), null, Common.DeviceType.VENDOR) == true)
                {
                    mouseconn = true;
                }
                else
                {
                    mouseconn = false;
                }
            }

            // For each wireless product the two steps depend on dongleconn. Removal comes first
            // when the dongle is present, otherwise the steps start at switching modes. A wireless
            // name that matches none of these branches leaves the XAML content.
            if (WirelessDev == true)
            {
                // The wireless flow starts at "Next". The pair caption is restored in
                // pairbtn_Click.
                pairbtn.Content = StrResource.next;

                if (ProductName == StrResource.basiliskxhyperspeed)
                {
                    // The starting instructions depend on whether the dongle is already present.
                    // If it is, the user is first told to remove it. If not, the steps start at
                    // switching the mouse to wireless.
                    if (dongleconn == true)
                    {
                        step1image.IsSVG = true;
                        step1image.SVGSource = new Uri("Wireless/removedongle.svg", UriKind.Relative);
                        step1message.Text = StrResource.removedongle;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/basiliskxhyperspeedpush2p4g.png", UriKind.Relative));
                        step2message.Text = StrResource.switchwirelessmode;
                    }
                    else
                    {
                        step1image.IsSVG = false;
                        step1image.Imagesource = new BitmapImage(new Uri("Wireless/basiliskxhyperspeedpush2p4g.png", UriKind.Relative));
                        step1message.Text = StrResource.switchwirelessmode;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/basiliskhyperspeedpairing.png", UriKind.Relative));
                        step2message.Text = StrResource.mouseenterpairmode;
                    }
                }
                else if (ProductName == StrResource.orochiv2)
                {
                    if (dongleconn == true)
                    {
                        step1image.IsSVG = true;
                        step1image.SVGSource = new Uri("Wireless/removedongle.svg", UriKind.Relative);
                        step1message.Text = StrResource.removedongle;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/orochv2wirelessmode.png", UriKind.Relative));
                        step2message.Text = StrResource.switchwirelessmode;
                    }
                    else
                    {
                        step1image.IsSVG = false;
                        step1image.Imagesource = new BitmapImage(new Uri("Wireless/orochv2wirelessmode.png", UriKind.Relative));
                        step1message.Text = StrResource.switchwirelessmode;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/orochiv2pairing.png", UriKind.Relative));
                        step2message.Text = StrResource.orichiv2pairingstep;
                    }
                }
                else if(ProductName == StrResource.DAV2X)
                {
                    if (dongleconn == true)
                    {
                        step1image.IsSVG = true;
                        step1image.SVGSource = new Uri("Wireless/removedongle.svg", UriKind.Relative);
                        step1message.Text = StrResource.removedongle;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/DAV2Xwirelessmode.png", UriKind.Relative));
                        step2message.Text = StrResource.SwitchHsMode;
                    }
                    else
                    {
                        step1image.IsSVG = false;
                        step1image.Imagesource = new BitmapImage(new Uri("Wireless/DAV2Xwirelessmode.png", UriKind.Relative));
                        step1message.Text = StrResource.SwitchHsMode;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/DAV2Xpairing.png", UriKind.Relative));
                        step2message.Text = StrResource.DAV2XEnterPairingMode;
                    }
                }
                else if (ProductName == StrResource.boomslang20thAnniversaryEdition)
                {
                    // This product shows a picture of removing a dock rather than the dongle image
                    // the other wireless products use.
                    if (dongleconn == true)
                    {
                        step1image.IsSVG = false;
                        step1image.Imagesource = new BitmapImage(new Uri("Wireless/RemoveDock.png", UriKind.Relative));
                        step1message.Text = StrResource.removeDock;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/Boomslang20thAnniversaryEditionMode.png", UriKind.Relative));
                        step2message.Text = StrResource.switchwirelessmode;
                    }
                    else
                    {
                        step1image.IsSVG = false;
                        step1image.Imagesource = new BitmapImage(new Uri("Wireless/Boomslang20thAnniversaryEditionMode.png", UriKind.Relative));
                        step1message.Text = StrResource.switchwirelessmode;
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wireless/Boomslang20thAnniversaryEditionPairing.png", UriKind.Relative));
                        step2message.Text = StrResource.boomslang20thAnniversaryEditionpairingstep;
                    }
                }
            }

            // Two seconds between the dongle being removed and Timer_Tick rewriting the steps.
            this.step1completetimer.Interval = new TimeSpan(0, 0, 2);
            this.step1completetimer.Tick += new EventHandler(Timer_Tick);

            // The dock model waits 8 seconds before pairing is enabled; the others wait 5.
            int interlTime = ProductName == StrResource.boomslang20thAnniversaryEdition ? 8 : 5;
            this.step2completetimer.Interval = new TimeSpan(0, 0, interlTime);
            this.step2completetimer.Tick += new EventHandler(this.Step2completetimer_Tick);

            // The listener only reports devices added here, so the mouse is watched only in the
            // wired flow.
            listener.AddDevice(donglevidpid);
            if (WirelessDev == false)
            {
                listener.AddDevice(mousevidpid);
            }

            // Handlers are attached at the end of Loaded, after the VID/PIDs are known. Any device
            // message before this point does not update the UI.
            listener.RaiseDeviceEvent += new System.EventHandler<DeviceListenerEvent>(this.Listener_RaiseDeviceEvent);
            this.Title.Content = this.ProductName;

            // The wired worker reports the WiredPair result and the wireless worker reports the
            // WirelessPair result. Both completion handlers read e.Result as an integer code.
            wiredpairing.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Pairing_DoWork);
            wiredpairing.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Pairing_RunWorkerCompleted);

            wirelesspairing.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Wirelesspairing_DoWork);
            wirelesspairing.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Wirelesspairing_RunWorkerCompleted);

            // The initial detection results are applied, and the wireless state machine is started
            // from state 0.
            updateui();
        }

        /// <summary>
        /// Sets the guide text and puts the dongle and mouse pictures into the two panels, in an
        /// order that depends on NeedSwapStep. With the Normal type the texts are conndongle and
        /// connmouse; with any other type they are conndongle2 and connmouse1.
        /// </summary>
        private void ConfigureWiredUI(DongleType dongleType = DongleType.Normal)
        {
            // HyperPolling and Gen2 dongles add a spare-cable prompt above the general
            // instructions.
            if (dongleType == DongleType.HyperPolling || dongleType == DongleType.Gen2)
            {
                GuideMessage.Content = $"{StrResource.promptSpareCable}\r\n{StrResource.followsteppair}";
            }
            else
            {
                GuideMessage.Content = StrResource.followsteppair;
            }

            // The picture order must match the order updateui uses for step1/step2 completion
            // under NeedSwapStep.
            if (Common.NeedSwapStep)
            {
                step1image.IsSVG = false;
                step1image.Imagesource = new BitmapImage(new Uri(@"Wired/connMouse.png", UriKind.Relative));
                // For example, a HyperPolling dongle with NeedSwapStep set shows connMouse.png
                // with connmouse1 in step 1, and the HyperPolling dongle SVG with conndongle2 in
                // step 2.
                step1message.Text = dongleType == DongleType.Normal ? StrResource.connmouse : StrResource.connmouse1;

                switch (dongleType)
                {
                    case DongleType.Normal:
                        step2image.IsSVG = true;
                        step2image.SVGSource = new Uri("Wired/conndongle.svg", UriKind.Relative);
                        break;
                    case DongleType.HyperPolling:
                        step2image.IsSVG = true;
                        step2image.SVGSource = new Uri("Wired/connHyperPollingWirelessDongle.svg", UriKind.Relative);
                        break;
                    case DongleType.Gen2:
                        step2image.IsSVG = false;
                        step2image.Imagesource = new BitmapImage(new Uri("Wired/connDongleGen2.png", UriKind.Relative));
                        break;
                }
                step2message.Text = dongleType == DongleType.Normal ? StrResource.conndongle : StrResource.conndongle2;
            }
            else
            {
                switch (dongleType)
                {
                    case DongleType.Normal:
                        step1image.IsSVG = true;
                        step1image.SVGSource = new Uri("Wired/conndongle.svg", UriKind.Relative);
                        break;
                    case DongleType.HyperPolling:
                        step1image.IsSVG = true;
                        step1image.SVGSource = new Uri("Wired/connHyperPollingWirelessDongle.svg", UriKind.Relative);
                        break;
                    case DongleType.Gen2:
                        step1image.IsSVG = false;
                        step1image.Imagesource = new BitmapImage(new Uri("Wired/connDongleGen2.png", UriKind.Relative));
                        break;
                }

                step1message.Text = dongleType == DongleType.Normal ? StrResource.conndongle : StrResource.conndongle2;

                step2image.IsSVG = false;
                step2image.Imagesource = new BitmapImage(new Uri(@"Wired/connMouse.png", UriKind.Relative));
                step2message.Text = dongleType == DongleType.Normal ? StrResource.connmouse : StrResource.connmouse1;
            }

            return;
        }

        /// <summary>
        /// Runs on the thread that started the worker, which here is the UI thread through the
        /// button click, so it can touch controls and open windows. For example, a result of 2
        /// opens a success result window and closes this one.
        /// </summary>
        private void Wirelesspairing_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Results: above 0 means success, 0 means pairing failed, and -1 means there is a
            // dongle problem. Both result windows close this window. For any other value the
            // window stays open and the buttons are re-enabled.
            Int32 ret = System.Convert.ToInt32(e.Result);
            if (ret > 0)
            {
                PairResultWindow pr = new PairResultWindow();
                pr.PairResult = true;
                pr.ProductName = this.ProductName;
                pr.Show();
                this.Close();
            }
            else if (ret == 0)
            {
                PairResultWindow pr = new PairResultWindow();
                pr.PairResult = false;
                pr.ProductName = this.ProductName;
                pr.Show();
                this.Close();
            }
            else if (ret == -1)
            {
                // Only the message box is shown here; the window stays open so the user can retry
                // after the buttons are re-enabled below.
                MessageBox.Show("Please make sure dongle connected and work normally!");
            }

            // These lines only matter when the window stays open; after Close they have no effect.
            this.pairbtn.IsEnabled = true;
            this.backbtn.IsEnabled = true;
            this.pairbtn.Focus();
        }

        /// <summary>
        /// Runs on a worker thread, so it reads only donglevidpid and touches no controls. Its
        /// return value becomes e.Result for the completion handler.
        /// </summary>
        private void Wirelesspairing_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = Common.WirelessPair(donglevidpid);
        }

        /// <summary>
        /// Fires once, because it stops its own timer. In the wireless flow the caption is still
        /// Next at this point, so enabling the button lets the user move on to the reconnect step.
        /// </summary>
        private void Step2completetimer_Tick(object sender, EventArgs e)
        {
            pairbtn.IsEnabled = true;
            step2completetimer.Stop();
        }

        /// <summary>
        /// Runs 2 seconds after the dongle is removed, in state 2. It replaces the removal step
        /// with switching modes in step 1 and entering pairing mode in step 2, then starts the
        /// second timer. Next is therefore enabled 7 seconds after removal, or 10 seconds for the
        /// dock model.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (ProductName == StrResource.basiliskxhyperspeed)
            {
                step1image.IsSVG = false;
                step1image.Imagesource = new BitmapImage(new Uri("Wireless/basiliskxhyperspeedpush2p4g.png", UriKind.Relative));
                step1message.Text = StrResource.switchwirelessmode;
                step2image.IsSVG = false;
                step2image.Imagesource = new BitmapImage(new Uri("Wireless/basiliskhyperspeedpairing.png", UriKind.Relative));
                step2message.Text = StrResource.mouseenterpairmode;
            }
            else if (ProductName == StrResource.orochiv2)
            {
                step1image.IsSVG = false;
                step1image.Imagesource = new BitmapImage(new Uri("Wireless/orochv2wirelessmode.png", UriKind.Relative));
                step1message.Text = StrResource.switchwirelessmode;
                step2image.IsSVG = false;
                step2image.Imagesource = new BitmapImage(new Uri("Wireless/orochiv2pairing.png", UriKind.Relative));
                step2message.Text = StrResource.orichiv2pairingstep;
            }
            else if(ProductName == StrResource.DAV2X)
            {
                step1image.IsSVG = false;
                step1image.Imagesource = new BitmapImage(new Uri("Wireless/DAV2Xwirelessmode.png", UriKind.Relative));
                step1message.Text = StrResource.SwitchHsMode;
                step2image.IsSVG = false;
                step2image.Imagesource = new BitmapImage(new Uri("Wireless/DAV2Xpairing.png", UriKind.Relative));
                step2message.Text = StrResource.DAV2XEnterPairingMode;
            }
            else if (ProductName == StrResource.boomslang20thAnniversaryEdition)
            {
                step1image.IsSVG = false;
                step1image.Imagesource = new BitmapImage(new Uri("Wireless/Boomslang20thAnniversaryEditionMode.png", UriKind.Relative));
                step1message.Text = StrResource.switchwirelessmode;
                step2image.IsSVG = false;
                step2image.Imagesource = new BitmapImage(new Uri("Wireless/Boomslang20thAnniversaryEditionPairing.png", UriKind.Relative));
                step2message.Text = StrResource.boomslang20thAnniversaryEditionpairingstep;
            }

            step1image.StepComplete = false;
            step2image.StepComplete = false;
            Step1panel.Opacity = 1.0;
            Step2panel.Opacity = 1.0;
            // The removal step counted as step 1, so the remaining two steps are relabelled as
            // steps 2 and 3. pairbtn_Click relies on this label to move them forward again.
            step1.Content = StrResource.step2;
            step2.Content = StrResource.step3;
            // The timer is stopped so the tick runs only once.
            step1completetimer.Stop();
            step2completetimer.Start();
        }

        /// <summary>
        /// Uses the same result handling as the wireless handler but adds -2. The window closes on
        /// any result of 0 or above; for -1, -2 and other negative values it stays open with the
        /// buttons re-enabled.
        /// </summary>
        private void Pairing_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Wired results: above 0 means success, 0 means failure, -1 means a mouse problem, and
            // -2 means a dongle problem.
            Int32 ret = System.Convert.ToInt32(e.Result);
            if (ret > 0)
            {
                PairResultWindow pr = new PairResultWindow();
                pr.PairResult = true;
                pr.ProductName = this.ProductName;
                pr.Show();
                this.Close();
            }
            else if (ret == 0)
            {
                PairResultWindow pr = new PairResultWindow();
                pr.PairResult = false;
                pr.ProductName = this.ProductName;
                pr.Show();
                this.Close();
            }
            else if (ret == -1)
            {
                MessageBox.Show("Please make sure mouse connected and work normally!");
            }
            else if (ret == -2)
            {
                MessageBox.Show("Please make sure dongle connected and work normally!");
            }

            this.pairbtn.IsEnabled = true;
            this.backbtn.IsEnabled = true;
            this.pairbtn.Focus();
        }

        /// <summary>
        /// Runs on a worker thread and passes both IDs to WiredPair. Only the argument order and
        /// the flag differ between the two branches.
        /// </summary>
        private void Pairing_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // For these two dongle models, WiredPair is called with the mouse ID first and the
            // flag set to true. For every other model the dongle ID comes first.
            if (donglevidpid == Common.viperultimatedonglevidpid || donglevidpid == Common.basiliskultimatedonglevidpid)
            {
                e.Result = Common.WiredPair(mousevidpid, true, donglevidpid);
            }
            else
            {
                e.Result = Common.WiredPair(donglevidpid, false, mousevidpid);
            }
        }

        /// <summary>
        /// Like the label handlers, these set the cursor for the whole window while the pointer is
        /// over the control.
        /// </summary>
        private void backbtn_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void backbtn_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void btnClose_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter while the close button has focus closes the window.
            if (e.Key == Key.Return)
            {
                Close();
            }
        }

        /// <summary>
        /// Closes as soon as the button is pressed, before the release. No other window is opened.
        /// </summary>
        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
