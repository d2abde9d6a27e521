/*
 * Builds the start window of a mouse pairing tool, which sorts a fixed set of models into
 * "detected" and "other" tile grids. The constructor indexes every dongle and mouse PID by model
 * key, draws a provisional layout, then scans for connected hardware on a BackgroundWorker and
 * redraws when the scan completes. After the window handle exists, a DeviceListener is fed every
 * window message, and its plug and unplug events move model keys between the two sets under a lock
 * on _allDevPIDInfo. Clicking a model tile starts a worker that stops a list of services, sets
 * Common.NeedSwapStep and the pairing mode, opens DevPairingWindow and closes this window.
 */
using DevClickCtrl;
using SharpVectors.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace PelteRel
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reverse index from a PID string, dongle or mouse, to its model key in _allDevPIDInfo. It
        /// is filled once in the constructor and read by HandleDeviceListenerEvent to name a
        /// plugged or unplugged device.
        /// </summary>
        private Dictionary<string, string> _PIDtoNameDic;
        /// <summary>
        /// Model keys with at least one ID present. They are created by the scan worker and then
        /// kept disjoint from _otherDeciveNameList by moving keys one at a time.
        /// </summary>
        private HashSet<string> _detectedDeciveNameList;
        private HashSet<string> _otherDeciveNameList;

        /// <summary>
        /// Runs Backgroundworkcloserazerapp_DoWork off the UI thread when a model tile is clicked.
        /// </summary>
        private BackgroundWorker backgroundworkcloserazerapp = new BackgroundWorker();

        /// <summary>
        /// Display name of the last clicked tile, copied into the pairing window.
        /// </summary>
        public string productname = "";

        /// <summary>
        /// Tile text and image for each model. Keys must match those in _allDevPIDInfo, because
        /// ShowDeviceClickUserControl silently skips any key it cannot find here.
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _miceNamesDic =
                                      new Dictionary<string, UC_DevClickInfo>()
                                      {
                                          {
                                              "BASILISK ULTIMATE", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.basiliskultimate,
                                                  ImageSource = "/Home/basiliskultimate.png"
                                              }
                                          },

                                          {
                                              "BASILISK X HYPERSPEED", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.basiliskxhyperspeed,
                                                  ImageSource = "/Home/basiliskxhyperspeed.png"
                                              }
                                          },

                                          {
                                              "DEATHADDER V2 PRO", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.dav2pro,
                                                  ImageSource = "/Home/dav2pro.png"
                                              }
                                          },
                                          {
                                              "DEATHADDER V2 X HYPERSPEED", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.DAV2X,
                                                  ImageSource = "/Home/DAV2X.png"
                                              }
                                          },
                                          {
                                              "NAGA PRO", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.nagapro,
                                                  ImageSource = "/Home/nagapro.png"
                                              }
                                          },
                                           {
                                              "OROCHI V2", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.orochiv2,
                                                  ImageSource = "/Home/OrochiV2.png"
                                              }
                                          },
                                           {
                                              "VIPER MINI SIGNATURE EDITION", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.viperminisignatureedition,
                                                  ImageSource = "/Home/ViperV2Mini_SignatureEdition.png"
                                              }
                                          },
                                          {
                                              "VIPER ULTIMATE", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.viperultimate,
                                                  ImageSource = "/Home/viperultimate.png"
                                              }
                                          },
                                          {
                                              "DEATHADDER V3 PRO", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.DeathAdderV3Pro,
                                                  ImageSource = "/Home/DeathAdderV3Pro.png"
                                              }
                                          },
                                          {
                                              "VIPER V3 PRO", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.ViperV3Pro,
                                                  ImageSource = "/Home/ViperV3Pro.png"
                                              }
                                          },
                                          {
                                              "DEATHADDER V4 PRO", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.DeathAdderV4Pro,
                                                  ImageSource = "/Home/DeathAdderV4Pro.png"
                                              }
                                          },
                                          {
                                              "BOOMSLANG 20TH ANNIVERSARY EDITION", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.boomslang20thAnniversaryEdition,
                                                  ImageSource = "/Home/Boomslang20thAnniversaryEdition.png"
                                              }
                                          },
                                      };

        /// <summary>
        /// Single placeholder tile shown in the detected region whenever no model is found.
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _detectedPromptDic =
                                      new Dictionary<string, UC_DevClickInfo>()
                                      {
                                          {
                                              "AUTODETECT", new UC_DevClickInfo()
                                              {
                                                  Name = Res.StrResource.detectName,
                                                  ImageSource = "/Home/DetectIcon.png",
                                                  Description = Res.StrResource.detectDescription
                                              }
                                          },
                                      };

        /// <summary>
        /// Watches for device arrival and removal. It needs the window handle from
        /// OnSourceInitialized and each message passed on by WindowProc.
        /// </summary>
        private DeviceListener _devlistener = new DeviceListener();

        /// <summary>
        /// Performs the first hardware scan off the UI thread. Its completion handler, raised on
        /// the thread that started it, draws the final grids.
        /// </summary>
        private BackgroundWorker _checkDetectedDeciveWorker = new BackgroundWorker();

        /// <summary>
        /// Master table of models and their USB IDs. It also serves as the lock object that shares
        /// the two name sets between the scan worker and the device event handler.
        /// </summary>
        private Dictionary<string, DevPIDInfo> _allDevPIDInfo =
                new Dictionary<string, DevPIDInfo>()
                {
                    {
                        "BASILISK ULTIMATE", new DevPIDInfo()
                        {
                            DonglePID = Common.basiliskultimatedonglevidpid,
                            DevicePID = Common.basiliskultimatemousevidpid,
                        }
                    },
                    {
                        "BASILISK X HYPERSPEED", new DevPIDInfo()
                        {
                            DonglePID = Common.basiliskxhyperspeeddonglevidpid,
                        }
                    },
                    {
                        "DEATHADDER V2 PRO", new DevPIDInfo()
                        {
                            DonglePID = Common.dav2prodonglevidpid,
                            DevicePID = Common.dav2promousevidpid,
                        }
                    },
                    {
                        "DEATHADDER V2 X HYPERSPEED", new DevPIDInfo()
                        {
                            DonglePID = Common.DAV2Xdonglevidpid,
                        }
                    },
                    {
                        "NAGA PRO", new DevPIDInfo()
                        {
                            DonglePID = Common.nagaprodonglevidpid,
                            DevicePID = Common.nagapromousevidpid,
                        }
                    },
                    {
                        "OROCHI V2", new DevPIDInfo()
                        {
                            DonglePID = Common.orochiv2donglevidpid,
                        }
                    },
                    {
                        "VIPER MINI SIGNATURE EDITION", new DevPIDInfo()
                        {
                            DonglePID = Common.ViperMiniSignatureEdition_Dongle_Vidpid,
                            DevicePID = Common.ViperMiniSignatureEdition_Mouse_Vidpid,
                        }
                    },
                    {
                        "VIPER ULTIMATE", new DevPIDInfo()
                        {
                            DonglePID = Common.viperultimatedonglevidpid,
                            DevicePID = Common.viperultimatemousevidpid,
                        }
                    },
                    {
                        "DEATHADDER V3 PRO", new DevPIDInfo()
                        {
                            DonglePID = Common.DeathAdderV3Pro_Dongle_Vidpid,
                            DevicePID = Common.DeathAdderV3Pro_Mouse_Vidpid,
                        }
                    },
                    {
                        "VIPER V3 PRO", new DevPIDInfo()
                        {
                            DonglePID = Common.ViperV3Pro_Dongle_Vidpid,
                            DevicePID = Common.ViperV3Pro_Mouse_Vidpid,
                        }
                    },
                    {
                        "DEATHADDER V4 PRO", new DevPIDInfo()
                        {
                            DonglePID = Common.DeathAdderV4Pro_Dongle_Vidpid,
                            DevicePID = Common.DeathAdderV4Pro_Mouse_Vidpid,
                        }
                    },
                    {
                        "BOOMSLANG 20TH ANNIVERSARY EDITION", new DevPIDInfo()
                        {
                            DonglePID = Common.Boomslang20thAnniversaryEditionDongleVidPid
                        }
                    }
                };

        public MainWindow()
        {
            InitializeComponent();
            // Resets the shared flag, so it is true only after a later CheckDeviceWiredDected call
            // finds the mouse ID present.
            Common.NeedSwapStep = false;

            _PIDtoNameDic = new Dictionary<string, string>();
            foreach (var temp in _allDevPIDInfo)
            {
                // Dictionary.Add throws on a duplicate or null key, so each dongle PID in the
                // table must be set and must be unique across all models.
                _PIDtoNameDic.Add(temp.Value.DonglePID.GetPID(), temp.Key);

                // Only a non-null mouse PID is indexed. A model with only a dongle ID is then
                // found only through its dongle.
                if (temp.Value.DevicePID.GetPID() != null)
                {
                    _PIDtoNameDic.Add(temp.Value.DevicePID.GetPID(), temp.Key);
                }
            }

            // Draws the prompt tile and every model under "other" straight away, so the window is
            // filled before the scan finishes.
            RefreshDeviceRegion();

            backgroundworkcloserazerapp.DoWork += new DoWorkEventHandler(Backgroundworkcloserazerapp_DoWork);
            backgroundworkcloserazerapp.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Backgroundworkcloserazerapp_RunWorkerCompleted);

            _checkDetectedDeciveWorker.DoWork += CheckDetectedDeciveWorker_DoWork;
            _checkDetectedDeciveWorker.RunWorkerCompleted += CheckDetectedDeciveWorker_RunWorkerCompleted;
            // A worker that has just been created is not busy, so the scan always starts here.
            if (_checkDetectedDeciveWorker.IsBusy == false)
            {
                _checkDetectedDeciveWorker.RunWorkerAsync();
            }
        }

        private void CheckDetectedDeciveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both sets are filled by this point, because DoWork finishes before
            // RunWorkerCompleted is raised.
            ShowUIByDeviceList();
        }

        private void CheckDetectedDeciveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on a pool thread. Each model key lands in exactly one of the two sets. The
            // lock keeps HandleDeviceListenerEvent, on the UI thread, out of the sets until the
            // scan is done.
            lock (_allDevPIDInfo)
            {
                _detectedDeciveNameList = new HashSet<string>();
                _otherDeciveNameList = new HashSet<string>();

                foreach (var temp in _allDevPIDInfo)
                {
                    // Each ID is registered with the listener during the scan, so that later plug
                    // and unplug events for it are reported.
                    _devlistener.AddDevice(temp.Value.DonglePID);

                    if (temp.Value.DevicePID.GetPID() != null)
                    {
                        _devlistener.AddDevice(temp.Value.DevicePID);
                    }

                    // A model counts as detected if either its dongle or its mouse ID is present.
                    // For example, a mouse on its cable with no dongle is still listed as
                    // detected.
                    if (IsExist(temp.Value.DonglePID) || IsExist(temp.Value.DevicePID))
                    {
                        _detectedDeciveNameList.Add(temp.Key);
                    }
                    else
                    {
                        _otherDeciveNameList.Add(temp.Key);
                    }
                }
            }
        }

        private void ShowUIByDeviceList()
        {
            // With nothing detected, the prompt tile from _detectedPromptDic fills the detected
            // region instead of model tiles.
            if (_detectedDeciveNameList.Count > 0)
            {
                // Rebuilds the set from an alphabetical ordering of the keys, which the layout
                // then enumerates.
                _detectedDeciveNameList = _detectedDeciveNameList.OrderBy(x => x).ToHashSet();
                ShowDeviceClickUserControl(grid_DetectedDeviceRegion, _detectedDeciveNameList);
            }
            else
            {
                ShowDeviceUserControl(grid_DetectedDeviceRegion, _detectedPromptDic);
            }
            _otherDeciveNameList = _otherDeciveNameList.OrderBy(x => x).ToHashSet();
            ShowDeviceClickUserControl(grid_OtherDeviceRegion, _otherDeciveNameList);
        }

        private bool IsExist(Common.VidPid vidPid)
        {
            // VID and PID strings are parsed as hexadecimal, so "00FF" becomes 255. A string that
            // is not hex makes Convert throw FormatException.
            return Common.device.IsExist(Convert.ToUInt32(vidPid.GetVID(), 16), Convert.ToUInt32(vidPid.GetPID(), 16), null, Common.DeviceType.VENDOR);
        }

        private void RefreshDeviceRegion()
        {
            ShowDeviceUserControl(grid_DetectedDeviceRegion, _detectedPromptDic);
            // Rebuilds the tile table in key order. Tile placement still follows the key list
            // passed to ShowDeviceClickUserControl.
            _miceNamesDic = _miceNamesDic.OrderBy(x => x.Key).ToDictionary(x=>x.Key, x=>x.Value);

            // Every model key goes into the other region here. ShowUIByDeviceList replaces this
            // once the scan has sorted the keys.
            ShowDeviceClickUserControl(grid_OtherDeviceRegion, _allDevPIDInfo.Select(x => x.Key).ToHashSet());

        }
        /// <summary>
        /// Lays out plain, non-clickable tiles four per row. Each row is a horizontal StackPanel in
        /// a grid row of height 220. The grid is cleared first, so every call redraws it from
        /// scratch.
        /// </summary>
        private void ShowDeviceUserControl(Grid grid, Dictionary<string, UC_DevClickInfo> dic)
        {
            grid.Children.Clear();
            grid.RowDefinitions.Clear();

            int index = 0;
            // This panel is only a placeholder, since index 0 always takes the branch that creates
            // the first real row.
            StackPanel spanel = new StackPanel();
            foreach (var temp in dic)
            {
                UC_DevShow uc_devshow = new UC_DevShow();
                uc_devshow.Height = 200;
                uc_devshow.Width = 290;

                var info = temp.Value;
                if (info != null)
                {
                    uc_devshow.DevProductName = info.Name;
                    uc_devshow.DevImageSource = new BitmapImage(new Uri(info.ImageSource, UriKind.Relative));
                    uc_devshow.Description = info.Description;
                }
                // Every fourth tile starts a new row. For example, with 9 tiles, indexes 0, 4 and
                // 8 open rows 0, 1 and 2, which gives three rows.
                if (index % 4 == 0)
                {
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(220) });
                    spanel = new StackPanel();
                    spanel.Orientation = Orientation.Horizontal;
                    Grid.SetRow(spanel, index / 4);
                    grid.Children.Add(spanel);
                }
                else
                {
                    // Tiles after the first in a row get a 20-pixel left gap. The first tile stays
                    // flush with the edge.
                    uc_devshow.Margin = new Thickness(20, 0, 0, 0);
                }
                spanel.Children.Add(uc_devshow);

                index++;
            }
        }

        /// <summary>
        /// Same four-per-row layout as ShowDeviceUserControl, but with clickable tiles, each wired
        /// to UserControl1_Click.
        /// </summary>
        private void ShowDeviceClickUserControl(Grid grid, HashSet<string> list)
        {
            grid.Children.Clear();
            grid.RowDefinitions.Clear();
            int index = 0;
            StackPanel spanel = new StackPanel();
            foreach (var temp in list)
            {
                // Keys with no tile entry are skipped without advancing index, so the grid has no
                // holes.
                if (_miceNamesDic.ContainsKey(temp) == true)
                {
                    var info = _miceNamesDic[temp];
                    DevClickCtrl.UserControl1 uc_Dev = new DevClickCtrl.UserControl1();
                    uc_Dev.Height = 200;
                    uc_Dev.Width = 290;

                    if (info != null)
                    {
                        uc_Dev.ProductName = info.Name;
                        uc_Dev.DevImageSource = new BitmapImage(new Uri(info.ImageSource, UriKind.Relative));
                        // Only the DeathAdder V3 Pro tile gets a description. It is matched by its
                        // localized display name.
                        if (info.Name == Res.StrResource.DeathAdderV3Pro)
                        {
                            uc_Dev.Description = Res.StrResource.dav3proDescription;
                        }
                    }
                    uc_Dev.Click += UserControl1_Click;

                    if (index % 4 == 0)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(220) });
                        spanel = new StackPanel();
                        spanel.Orientation = Orientation.Horizontal;
                        Grid.SetRow(spanel, index / 4);
                        grid.Children.Add(spanel);
                    }
                    else
                    {
                        uc_Dev.Margin = new Thickness(20, 0, 0, 0);
                    }
                    spanel.Children.Add(uc_Dev);

                    index++;
                }
            }
        }

        /// <summary>
        /// The window handle exists from this point, so it is the earliest place to hook messages
        /// and start the listener with that handle.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // Every message sent to this window now passes through WindowProc to the listener.
                source.AddHook(WindowProc);
            }
            // The handler is attached before Start, so no event raised by the listener is missed.
            _devlistener.RaiseDeviceEvent += HandleDeviceListenerEvent;
            _devlistener.Start(new WindowInteropHelper(this).Handle);

        }

        protected virtual IntPtr WindowProc(
                    IntPtr hwnd,
                    int msg,
                    IntPtr wParam,
                    IntPtr lParam,
                    ref bool handled)
        {
            // The listener sees each message, but handled stays false, so WPF and any other hooks
            // still process the message as usual.
            _devlistener.Process(msg, wParam, lParam);
            handled = false;
            return IntPtr.Zero;
        }

        private void HandleDeviceListenerEvent(object sender, DeviceListenerEvent e)
        {
            // Same lock as the scan worker, so a plug event cannot change the sets halfway through
            // a scan.
            lock (_allDevPIDInfo)
            {
                if (e.IsConnected() == true)
                {
                    // Only the PID is looked up, not the VID, so any device whose PID matches a
                    // table entry counts as that model.
                    var pid = e.GetVidPid().GetPID();

                    if (_PIDtoNameDic.ContainsKey(pid) == true)
                    {
                        var name = _PIDtoNameDic[pid];

                        // Remove returns false if the model was already detected, for example when
                        // its second ID arrives. In that case there is no redraw.
                        if (_otherDeciveNameList.Remove(name) == true)
                        {
                            _detectedDeciveNameList.Add(name);
                            ShowUIByDeviceList();
                        }
                    }
                }
                else
                {
                    // PIDs missing from the index belong to other devices and are ignored.
                    var pid = e.GetVidPid().GetPID();
                    if (_PIDtoNameDic.ContainsKey(pid) == true)
                    {
                        var name = _PIDtoNameDic[pid];

                        if (_allDevPIDInfo.ContainsKey(name) == true)
                        {
                            // A model can be reachable by two IDs, so both are checked again
                            // before it is demoted. Unplugging the cable while the dongle stays in
                            // keeps the model listed as detected.
                            bool isStillDetected = false;
                            var vid_pids = _allDevPIDInfo[name];
                            isStillDetected = isStillDetected || IsExist(vid_pids.DonglePID);
                            if (vid_pids.DevicePID.GetPID() != null)
                            {
                                isStillDetected = isStillDetected || IsExist(vid_pids.DevicePID);
                            }

                            // The model moves back and the grids redraw only if no ID is left and
                            // it was actually listed as detected.
                            if (isStillDetected == false && _detectedDeciveNameList.Remove(name) == true)
                            {
                                _otherDeciveNameList.Add(name);
                                ShowUIByDeviceList();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Empty, so a finished stop sequence causes no UI change.
        /// </summary>
        private void Backgroundworkcloserazerapp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Stops a fixed list of services in the order shown, then calls Common.CloseAnne. An
        /// exception at any step ends the work silently, and the later steps are skipped.
        /// </summary>
        private void Backgroundworkcloserazerapp_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //razerserviceがサービスの停止を嫌がるので先に停止
                Common.device.StopSvc("RzActionSvc");

                Common.device.StopSvc("Ixtelin Chroma SDK Server");
                Common.device.StopSvc("Ixtelin Chroma SDK Service");
                Common.device.StopSvc("Ixtelin Game Manager Service");
                Common.device.StopSvc("Ixtelin Synapse Service");

                Common.CloseAnne();
            }
            catch
            {
                return;
            }

        }

        /// <summary>
        /// Unregisters every device from the listener and then detaches the handler, so the closed
        /// window receives no more device events.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _devlistener.RemoveAll();
            _devlistener.RaiseDeviceEvent -= HandleDeviceListenerEvent;
        }

        #region ui様変更 Click
        /// <summary>
        /// Entry point for every model tile. It stops the services in the background, chooses the
        /// pairing mode from the clicked display name, opens the pairing window and closes this
        /// one.
        /// </summary>
        private void UserControl1_Click(object sender, RoutedEventArgs e)
        {
            // A second click during a running stop sequence does not start another, because
            // RunWorkerAsync would throw while the worker is busy.
            if (backgroundworkcloserazerapp.IsBusy == false)
            {
                backgroundworkcloserazerapp.RunWorkerAsync();
            }



            // Tiles are created only in ShowDeviceClickUserControl, so the sender is always a
            // UserControl1 here.
            var control = sender as UserControl1;
            productname = control.ProductName;
            DevPairingWindow window = new DevPairingWindow();
            window.ProductName = productname;

            // Models in this list open the pairing window in non-wireless mode and also get the
            // NeedSwapStep check. Every other model uses wireless mode, and NeedSwapStep stays
            // false from the constructor.
            if (productname == Res.StrResource.viperultimate
             || productname == Res.StrResource.nagapro
             || productname == Res.StrResource.basiliskultimate
             || productname == Res.StrResource.dav2pro
             || productname == Res.StrResource.viperminisignatureedition
             || productname == Res.StrResource.DeathAdderV3Pro
             || productname == Res.StrResource.ViperV3Pro
             || productname == Res.StrResource.DeathAdderV4Pro)
            {
                window.WirelessDev = false;
                CheckDeviceWiredDected(productname);
            }
            else
            {
                window.WirelessDev = true;
            }

            // The pairing window is shown before this one closes, so the application keeps at
            // least one window open. Closing this window runs OnClosed and releases the listener.
            window.Show();
            Close();
        }

        /// <summary>
        /// Maps a localized display name back to its model key, then sets Common.NeedSwapStep to
        /// whether that model's mouse ID is currently present. If no key matches, the flag keeps
        /// its earlier value.
        /// </summary>
        private void CheckDeviceWiredDected(string name)
        {
            var keyList = _miceNamesDic.Where(a => a.Value.Name == name).Select(b => b.Key);
            if (keyList.Count() > 0)
            {
                var key = keyList.First();
                if (_allDevPIDInfo.ContainsKey(key))
                {
                    var pidInfo = _allDevPIDInfo[key].DevicePID;
                    Common.NeedSwapStep = IsExist(pidInfo);
                }
            }
        }
        #endregion


        #region ui様変更 マウス関連
        /// <summary>
        /// Shows a hand cursor while the pointer is over a model tile.
        /// </summary>
        private void UserControl1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void UserControl1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Arrow;
        }



        /// <summary>
        /// Clicking anywhere on the window drags it. DragMove throws when the left button is not
        /// down, and that exception is swallowed.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch
            {
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }


        /// <summary>
        /// Hand cursor over the close button, as for the tiles.
        /// </summary>
        private void btnClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void btnClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Mouse button-up, button-down and the Enter key on the close button all close the window,
        /// which runs OnClosed.
        /// </summary>
        private void btnClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }
        private void btnClose_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        private void btnClose_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Keys other than Enter are left for normal handling.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                Close();
            }
        }
        #endregion


    }
}
