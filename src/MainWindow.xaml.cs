/*
 * Runs the main window of a board evaluation tool that talks to an EVK and a daughter card through
 * the static UartSerial helper. Connecting opens the chosen serial port and checks a
 * settings-details reply. It then writes a fixed register set, fills the on-screen display and
 * starts two System.Timers timers: one polls for the port vanishing, the other rebuilds the UI
 * when UartSerial.resetresponse holds a reset reply. The display and accent shapes are painted red
 * or gray from the static IsDisplayEnabled and Accent flags, which DisplayOnOFF, updateaccent,
 * updatelcd and the blink timer all read. Timer and Task.Run callbacks run on pool threads, so UI
 * work goes through Application.Current.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using QUALEDOR.Utility;
using QUALEDOR.View.DaughterBoardUserControl;
using QUALEDOR.ViewModel;
using static QUALEDOR.Utility.Constant;
using Timer = System.Timers.Timer;

namespace QUALEDOR
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields
        /// <summary>
        /// Current view model. Most handlers re-read it from DataContext before use.
        /// Board_SelectionChanged replaces both it and DataContext, so it follows the last board
        /// selection.
        /// </summary>
        private MainViewModel mainViewModel;
        private List<Timer> timer = new List<Timer>();
        private Thread thr;
        private Thread thr1;
        /// <summary>
        /// Thread started by update_lcd for each display update. stoprunningthread aborts it if it
        /// is still alive before the next one starts.
        /// </summary>
        private Thread lcdThread;
        /// <summary>
        /// While connected, checks every 3000 ms that the selected port still exists. Each
        /// successful connect replaces it with a new instance.
        /// </summary>
        private Timer Timer_comport = new Timer();
        /// <summary>
        /// While connected, checks every 2000 ms whether UartSerial.resetresponse holds a reset
        /// reply that no button handler has consumed.
        /// </summary>
        private Timer Timer_reset = new Timer();
        /// <summary>
        /// Repeating timer that drives the blink cycle. BlinkingLED replaces it with a fresh
        /// instance on every call.
        /// </summary>
        private Timer Timer_blinking = new Timer();
        #endregion


        #region Properties
        /// <summary>
        /// Set true only after the full connect handshake succeeds. Reset, Set and
        /// GetALLSettingValues check it before sending anything. Disconnect, the port poll and
        /// connect failures clear it.
        /// </summary>
        public static bool IsCardConnected { get; set; }
        /// <summary>
        /// When false, the display value and all four accents are painted gray, whatever the Accent
        /// flags hold.
        /// </summary>
        public static bool IsDisplayEnabled { get; set; }
        /// <summary>
        /// Length in milliseconds of each half of a blink cycle, read when each dark phase ends.
        /// </summary>
        public static double BlinkingPeriod { get; set; }

        private List<KeyValuePair> SpeedItems = new List<KeyValuePair>();
        private List<KeyValuePair> SpeedItems_I2C = new List<KeyValuePair>();
        /// <summary>
        /// Static table filled by LoadSlaveAddresses. It maps the A1/A0 combo index pair to the
        /// address text shown in lblslaveadd and sent to the board.
        /// </summary>
        public static List<SlaveAddress> SlaveAddresses = new List<SlaveAddress>();

        public class KeyValuePair
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Remembered accent states. DisplayOnOFF(true) and the end of each blink's dark phase use
        /// them to repaint the accents; ResetLCD clears them.
        /// </summary>
        public static class Accent
        {
            public static bool Accent1 { set; get; }
            public static bool Accent2 { set; get; }
            public static bool Accent3 { set; get; }
            public static bool Accent4 { set; get; }
        }
        /// <summary>
        /// One row of the address table: the two combo indices and the hex address text they
        /// select.
        /// </summary>
        public class SlaveAddress
        {
            public int A0 { get; set; }
            public int A1 { get; set; }
            public string Address { get; set; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Starts with IsDisplayEnabled false, so the display and accents are gray. It then loads
        /// the address table that the A0/A1 combos look up.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Title = "PCA8561AHN Evaluation Application " + Constant.Version;
            lblboardDescription.Content = Constant.BoardDescription;
            DisplayOnOFF(false);
            LoadSlaveAddresses();
        }
        #endregion

        #region ButtonEvents
        private void OBSARIA_Image_Click(object sender, RoutedEventArgs e)
        {
            LaunchBrowser("https://www.vendor.example");
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            // The work is queued on a pool thread, but the whole body is marshalled back to the UI
            // thread. The 200 ms wait, the message boxes and the reads of DataContext therefore
            // all run there.
            Task.Run(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (IsCardConnected == true)
                        {
                            mainViewModel = (MainViewModel)DataContext;
                            mainViewModel.LoaderVisibility = Visibility.Visible;
                            // The Reset reply is not awaited through GetResponse. It is read from
                            // UartSerial.resetresponse after a fixed 200 ms wait, and an empty
                            // value is reported as a timeout.
                            UartSerial.SendCommand(Utility.Utility.FormatCommand("", Constant.Command.Reset));
                            Thread.Sleep(200);
                            string response = UartSerial.resetresponse;
                            // Clearing the shared field here stops timerreset_Eventbased_Elapsed
                            // from seeing the same reply and running its own reset rebuild two
                            // seconds later.
                            UartSerial.resetresponse = string.Empty;
                            if (string.IsNullOrEmpty(response))
                            {
                                Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Chip Reset: Timeout", false);
                              
                            }
                            else
                            {
                                string responsedata = Utility.Utility.ParseResponseForSetting(response, Constant.Command.Reset).Trim();
                                // Only a parsed payload of exactly "1" after trimming counts as
                                // success. Any other text, such as "0", takes the failure branch.
                                if (responsedata == "1")
                                {
                                    // Marks display data as stale, so the next switch to the
                                    // Display Data tab builds a new Display_data instead of
                                    // keeping the old one.
                                    Constant.IsDisplay_DataLoaded = false;
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        ResetLCD();

                                    });
                                    MessageBox.Show("Chip reset successfully", "SUCCESS", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Chip reset successfully", true);
                                }
                                else
                                {
                                    MessageBox.Show("Unable to reset chip", "ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Reset Failed: Unable to reset chip", false);
                                }
                            }
                            // Sets the loader to Hidden here. The block after the try then sets it
                            // to Collapsed, so it ends collapsed when this path completes.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                mainViewModel.LoaderVisibility = Visibility.Hidden;
                            });
                        }
                        else
                        {
                            MessageBox.Show("Unable to Connect with Daughter Card", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    });
                }
                catch (Exception exception)
                {
                    ExceptionHandler.WriteLog(string.Format(" Event BtnReset_Click() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
                    MessageBox.Show("Unable to reset chip", "ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // The catch runs on the pool thread, so DataContext, a UI property, is fetched
                    // through the dispatcher before it is handed to StatusUpdate.
                    Utility.Utility.StatusUpdate((MainViewModel)Application.Current.Dispatcher.Invoke(() => DataContext), "Reset Failed: Unable to reset chip", false);
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mainViewModel.LoaderVisibility = Visibility.Collapsed;
                });
            });
          
        }

        private void Btn_Connect_Click(object sender, RoutedEventArgs e)
        {
            // The button text is read on the UI thread before Task.Run. It alone chooses between
            // the disconnect and connect paths.
            string isconnect = btn_Connect.Content.ToString();

           Task.Run(() => 
            {
                try
                {
                    // Disconnect path: the UI controls and timers are restored, a Reset command is
                    // sent, and the serial port is closed only after the dispatcher block returns.
                    // The reset therefore goes out over the still-open port.
                    if (isconnect.Contains("Disconnect"))
                    {
                        
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            mainViewModel.SelectedComPort = "Not Selected";
                            btn_Connect.Content = "Connect";
                            ResetLCD();

                            Evk.IsEnabled = true;
                            comport.IsEnabled = true;
                            board.IsEnabled = true;
                            stk_btn.IsEnabled = false;
                            Timer_comport.Stop();
                            Timer_reset.Stop();
                            Timer_comport.Dispose();


                            mainViewModel.LblConnect = "Not Connected";
                            mainViewModel.EllipseDisconnect = Visibility.Visible;
                            mainViewModel.EllipseConnect = Visibility.Collapsed;

                            // Cleared before the reset is sent, so a poll tick or button press
                            // from now on treats the card as absent.
                            IsCardConnected = false;
                            mainViewModel = (MainViewModel)DataContext;
                            mainViewModel.LoaderVisibility = Visibility.Visible;
                            UartSerial.SendCommand(Utility.Utility.FormatCommand("", Constant.Command.Reset));
                            // Uses the same fixed 200 ms reset-reply wait as BtnReset_Click. The
                            // field is cleared for the same reason, to keep the reset watcher from
                            // acting on it.
                            Thread.Sleep(200);
                            string response = UartSerial.resetresponse;
                            UartSerial.resetresponse = string.Empty;
                            if (string.IsNullOrEmpty(response))
                            {
                                Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Chip Disconnect: Timeout", false);
                            }
                            else
                            {
                                string responsedata = Utility.Utility.ParseResponseForSetting(response, Constant.Command.Reset).Trim();
                                if (responsedata == "1")
                                {
                                    Constant.IsDisplay_DataLoaded = false;
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // Four spaces blank the display, matching the
                                        // four-character "ABCD" text written on connect.
                                        update_lcd("    ");
                                        updateaccent(false, false, false, false);
                                    });
                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Chip Disconnected successfully", true);
                                }
                                else
                                {
                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Chip Disconnect Failed: Unable to Disconnect chip", false);
                                }
                            }

                        });
                        // Runs on the pool thread after the dispatcher block has finished, so the
                        // reset command has already been written.
                        if (UartSerial._serialPort != null)
                        {
                            if (UartSerial._serialPort.IsOpen)
                            {
                                UartSerial._serialPort.Close();
                            }
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            mainViewModel = (MainViewModel)DataContext;
                            mainViewModel.LoaderVisibility = Visibility.Visible;
                            // Each missing selection sets the flag to false and appends its name
                            // followed by " ," to the message.
                            bool parameterscheck = true;
                            string missingSelectionMessage = "Please select ";

                            if (string.IsNullOrEmpty(Evk.SelectedValue?.ToString()))
                            {
                                parameterscheck = false;
                                missingSelectionMessage += "Evk ,";
                            }
                            if (string.IsNullOrEmpty(comport.SelectedItem?.ToString()))
                            {
                                parameterscheck = false;
                                missingSelectionMessage += "COM Port ,";
                            }
                            if (string.IsNullOrEmpty(board.SelectedItem?.ToString()))
                            {
                                parameterscheck = false;
                                missingSelectionMessage += "Board ,";
                            }
                            if (!parameterscheck)
                            {
                                // Drops the trailing " ". For example, "Please select Evk ,COM
                                // Port ," becomes "Please select Evk ,COM Port".
                                missingSelectionMessage = missingSelectionMessage.Substring(0, missingSelectionMessage.Length - 2);
                                MessageBox.Show(missingSelectionMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            else
                            {
                                // PortProperties receives the chosen port name. A false return
                                // skips the handshake and shows "Unable to Open COM Port".
                                if (UartSerial.PortProperties(comport.SelectedValue.ToString()))
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // The payload is the lowercased EVK value, a space, and
                                        // the current slave address label. EVK "IMX8MMini" with
                                        // label "0x38" gives "imx8mmini 0x38".
                                        UartSerial.SendCommand(Utility.Utility.FormatCommand(Evk.SelectedValue.ToString().ToLower() + " " + lblslaveadd.Content?.ToString(), Constant.Command.Settings_Details));

                                        // GetResponse waits up to Constant.Timeout for the reply.
                                        // The parsed text is then split on spaces and its fields
                                        // are checked below.
                                        string response = Utility.Utility.ParseResponseForSetting(UartSerial.GetResponse(Constant.Timeout, Constant.Command.Settings_Details,false), Constant.Command.Settings_Details);

                                        mainViewModel = (MainViewModel)DataContext;
                                        mainViewModel.LoaderVisibility = Visibility.Visible;

                                        // Field 0 must be "1", otherwise the EVK is reported
                                        // unreachable. Field 2 must be "1" for the daughter card.
                                        // In field 1, the part after the first dot must be "0".
                                        // For example, "1 2.0 1" connects and stores "_2.0" as
                                        // SelectedEVKVersion.
                                        if (response.Trim().Split(' ')[0] == "1")
                                        {
                                           
                                            if (response.Trim().Split(' ')[2] == "1")
                                            {
                                                if (response.Trim().Split(' ')[1].Split('.')[1] == "0")//checking daughter board and evk version
                                                {
                                                    // Must be set before GetALLSettingValues, which
                                                    // returns at once without sending anything while the
                                                    // flag is false.
                                                    IsCardConnected = true;
                                                    stk_btn.IsEnabled = true;
                                                    mainViewModel = (MainViewModel)DataContext;
                                                    mainViewModel.LblConnect = "Connected";
                                                    mainViewModel.EllipseDisconnect = Visibility.Collapsed;
                                                    mainViewModel.EllipseConnect = Visibility.Visible;
                                                    mainViewModel.SelectedComPort = comport.SelectedValue.ToString();
                                                    // A fresh Display_data is installed, and
                                                    // IsDisplay_DataLoaded is set true further down, so
                                                    // later tab switches keep this instance.
                                                    tabdisplay_data.Content = new Display_data();
                                                    LCDOnCommand();
                                                    // update_lcd paints only after this handler releases
                                                    // the UI thread. By then DisplayOnOFF(true) has run,
                                                    // so "ABCD" is drawn red.
                                                    update_lcd("ABCD");
                                                    DisplayOnOFF(true);
                                                    GetALLSettingValues();
                                                    btn_Connect.Content = "Disconnect";
                                                    Evk.IsEnabled = false;
                                                    comport.IsEnabled = false;
                                                    board.IsEnabled = false;
                                                    Constant.IsDisplay_DataLoaded = true;
                                                    mainViewModel.SelectedEVK = Evk.SelectedValue.ToString();
                                                    mainViewModel.SelectedEVKVersion = "_" + response.Trim().Split(' ')[1];
                                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Connect Success", true);
                                                    #region mytimer

                                                    // The previous poll timer is stopped before a new
                                                    // one is made, so a reconnect leaves only one
                                                    // instance ticking.
                                                    Timer_comport.Stop();
                                                    Timer_comport = new System.Timers.Timer();
                                                    Timer_comport.Elapsed += new ElapsedEventHandler(timer_Eventbased_Elapsed);
                                                    Timer_comport.Interval = 3000; // in milli sec
                                                    Timer_comport.Start();
                                                    // resetresponse is cleared before the reset watcher
                                                    // starts, so a reply left over from earlier cannot
                                                    // trigger a rebuild right after connecting.
                                                    UartSerial.resetresponse = string.Empty; Timer_reset.Stop();
                                                    Timer_reset = new System.Timers.Timer();
                                                    Timer_reset.Elapsed += new ElapsedEventHandler(timerreset_Eventbased_Elapsed);
                                                    Timer_reset.Interval = 2000; // in milli sec
                                                    Timer_reset.Start();

                                                    #endregion

                                                }
                                                else
                                                {
                                                    MessageBox.Show("EVK version incompatible", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "EVK version incompatible", false);
                                                    // Each failed-handshake branch closes the serial
                                                    // port, so it is not left open when the UI reports
                                                    // the failure.
                                                    UartSerial.CloseSerial();
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        mainViewModel.LoaderVisibility = Visibility.Collapsed;
                                                    });
                                                }

                                            }
                                            else
                                            {
                                               
                                                MessageBox.Show("Unable to Connect with Daughter Card", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                                UartSerial.CloseSerial();
                                                Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Connect Failed: Timeout", false);
                                                IsCardConnected = false;
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    mainViewModel.LoaderVisibility = Visibility.Collapsed;
                                                });
                                            }

                                        }
                                        else
                                        {
                                            MessageBox.Show("Unable to Connect with EVK", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            UartSerial.CloseSerial();
                                            Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Connect Failed: Timeout", false);
                                            IsCardConnected = false;
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                mainViewModel.LoaderVisibility = Visibility.Collapsed;
                                            });
                                        }

                                    });

                                }
                                else
                                {
                                    MessageBox.Show("Unable to Open COM Port", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Connect Failed: Timeout", false);
                                    });
                                }

                            }

                        });



                    }
                }
                catch (Exception exception)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mainViewModel.LoaderVisibility = Visibility.Collapsed;
                    });
                    // Any exception inside the pool task ends here. The connection flag is cleared
                    // and the failure is shown as a timeout in both the status line and a message
                    // box.
                    IsCardConnected = false;
                    Utility.Utility.StatusUpdate((MainViewModel)Application.Current.Dispatcher.Invoke(() => DataContext), "Connect Failed: Timeout", false);
                    MessageBox.Show("Unable to Connect with EVK", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    ExceptionHandler.WriteLog(string.Format(" Method ApplyClick() In UartViewModel: {0} @ {1}", exception.StackTrace, DateTime.Now));
                }
                // Runs after either path and after the catch, setting the loader to Collapsed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mainViewModel.LoaderVisibility = Visibility.Collapsed;
                });

            });
        }
           
        private void LCDOnCommand()
        {
            try
            {

                // Fixed register=value pairs sent as one Write command on connect. The reply is
                // read but not inspected, and any exception is ignored.
                string commandstring = "0x02=0x01 0x04=0x64 0x05=0x64 0x06=0x00 0x07=0x4D 0x08=0x41 0x09=0x00 0x0A=0x67 0x0B=0x41 0x0C=0x00 0x0D=0x90 0x0E=0x91 0x0F=0x00";
                UartSerial.SendCommand(Utility.Utility.FormatCommand(commandstring, Constant.Command.Write));
                string response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Write, false);
            }
            catch (Exception)
            {

            }

        }

        #endregion

        #region blinkingLED
        /// <summary>
        /// Blink tick: the display and accents turn gray at once. A one-shot timer then repaints
        /// them BlinkingPeriod ms later: red with the saved Accent flags while the display is
        /// enabled, gray otherwise.
        /// </summary>
        private void blinkingtimer_Eventbased_Elapsed(object sender, ElapsedEventArgs e)
        {

            try
            {
                    var converter = new System.Windows.Media.BrushConverter();
                    Task.Run(() =>
                    {

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                                Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#808080");

                            updateaccent(false, false, false, false);

                        });
                        // A new one-shot timer is created on each tick. Its interval is
                        // BlinkingPeriod truncated to int (250.9 becomes 250), and it stops itself
                        // after its first Elapsed.
                        Timer t = new Timer();
                        t.Interval = (int)MainWindow.BlinkingPeriod;
                        t.Elapsed += delegate (object s, ElapsedEventArgs en)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (IsDisplayEnabled)
                                {
                                    Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#ff0000");
                                    updateaccent(MainWindow.Accent.Accent1, MainWindow.Accent.Accent2, MainWindow.Accent.Accent3, MainWindow.Accent.Accent4);
                                }
                                else
                                {
                                    Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#808080");
                                    updateaccent(false, false, false, false);
                                }
                                
                            });
                            t.Stop();


                        };

                        t.Start();


                    });
                   
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region timer code
        /// <summary>
        /// Runs about every 3 s on a pool thread. Port names are read off the UI thread and
        /// compared with the port text shown in the combo.
        /// </summary>
        private void timer_Eventbased_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                string[] ports = SerialPort.GetPortNames();
                Application.Current.Dispatcher.Invoke(() =>
                {

                        // Cleanup is considered only when the chosen port name is no longer listed
                        // or the card is already flagged disconnected. It then runs only when the
                        // port is closed or the card is not connected.
                        if (!ports.Contains(comport.Text) || IsCardConnected == false)

                    {
                        if (UartSerial._serialPort.IsOpen==false || IsCardConnected==false)
                        {
                            // Teardown mirrors the UI side of the Disconnect path but sends no
                            // command. It also disposes the poll timer and switches to the
                            // settings tab.
                            ResetLCD();
                            Timer_comport.Stop();
                            Timer_reset.Stop();
                            Timer_comport.Dispose();
                            maintab.SelectedIndex = maintab.Items.IndexOf(tabsetting);
                            mainViewModel.LblConnect = "Not Connected";
                            mainViewModel.EllipseDisconnect = Visibility.Visible;
                            mainViewModel.EllipseConnect = Visibility.Collapsed;
                            IsCardConnected = false;
                            stk_btn.IsEnabled = false;
                            Evk.IsEnabled = true;
                            comport.IsEnabled = true;
                            board.IsEnabled = true;
                            btn_Connect.Content = "Connect";
                        }

                    }
                });
            }
            catch (Exception exception)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mainViewModel.LoaderVisibility = Visibility.Collapsed;
                });
                // A failure in a tick collapses the loader and shows only the exception message.
                MessageBox.Show(exception.Message);

            }
        }

        /// <summary>
        /// Runs about every 2 s. A non-empty resetresponse here is a reset reply that the Reset and
        /// Disconnect handlers did not consume. The display is then cleared and the active tab is
        /// rebuilt as after a reset.
        /// </summary>
        private void timerreset_Eventbased_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {

                Application.Current.Dispatcher.Invoke(() =>
                {

                    if (!string.IsNullOrEmpty(UartSerial.resetresponse))
                    {
                        UartSerial.resetresponse = "";
                        //Reset LCD
                        Constant.IsDisplay_DataLoaded = false;
                        ResetLCD();

                        // Same per-tab rebuild as TabControl_SelectionChanged. The handler is
                        // detached around each SelectedIndex change, so setting the index does not
                        // run the tab logic a second time.
                        TabItem tabselected = (TabItem)maintab.SelectedValue;
                        if (tabselected.Header.ToString() == "SETTINGS")
                        {
                            maintab.SelectionChanged -= TabControl_SelectionChanged;
                            GetALLSettingValues();
                            if (comport.Items.Count == 0)
                            {

                                var streams = SerialPort.GetPortNames();
                                if (streams.Length == 0)
                                {
                                    comport.ItemsSource = new List<string> { "Not Selected" };
                                    comport.SelectedIndex = 0;
                                }
                                else
                                {
                                    comport.ItemsSource = streams;
                                    comport.SelectedIndex = 0;
                                }
                            }
                            board.ItemsSource = Constant.BoardList;
                            Evk.ItemsSource = Constant.eVKList;
                            // Tab indices used by the branches: Display Control 0, Display Data 1,
                            // Debug 2, SETTINGS 3. Each branch reselects its own tab.
                            maintab.SelectedIndex = 3;
                            maintab.SelectionChanged += TabControl_SelectionChanged;
                        }




                        if (tabselected.Header.ToString() == "Display Data")
                        {
                            maintab.SelectionChanged -= TabControl_SelectionChanged;

                            maintab.SelectedIndex = 1;
                            if (!Constant.IsDisplay_DataLoaded)
                                tabdisplay_data.Content = new Display_data();
                            maintab.SelectionChanged += TabControl_SelectionChanged;
                        }

                        if (tabselected.Header.ToString() == "Display Control")
                        {
                            maintab.SelectionChanged -= TabControl_SelectionChanged;
                            maintab.SelectedIndex = 0;
                            tabdisplay_control.Content = new Display_control();
                            maintab.SelectionChanged += TabControl_SelectionChanged;
                        }
                        if (tabselected.Header.ToString() == "Debug")
                        {
                            maintab.SelectionChanged -= TabControl_SelectionChanged;
                            maintab.SelectedIndex = 2;
                            tabdebug.Content = new Debug_Read();
                            maintab.SelectionChanged += TabControl_SelectionChanged;
                        }

                        // Clearing again at the end also drops a reset reply that arrived while
                        // the settings were being reloaded.
                        UartSerial.resetresponse = "";
                    }

                });

            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mainViewModel.LoaderVisibility = Visibility.Collapsed;
                });

            }
        }


        #endregion

        #region Event
        /// <summary>
        /// Creates a new timer instead of reusing the old one. The interval is twice blinkingTime,
        /// so each cycle is dark for blinkingTime and lit for blinkingTime. For example, 300 gives
        /// a 600 ms cycle with a repaint at 300 ms.
        /// </summary>
        public void BlinkingLED(double blinkingTime)
        {

            MainWindow.BlinkingPeriod = blinkingTime;
            Timer_blinking.Stop();
            Timer_blinking = new System.Timers.Timer();
            Timer_blinking.Elapsed += new ElapsedEventHandler(blinkingtimer_Eventbased_Elapsed);
            Timer_blinking.Interval = 2*blinkingTime; // in milli sec
            Timer_blinking.Start(); 
        }

        /// <summary>
        /// Stops only the repeating timer. A one-shot repaint timer that has already started still
        /// fires once and repaints the display.
        /// </summary>
        public void StopBlinkingLED()
        {
            Timer_blinking.Stop();
        }

        public void LaunchBrowser(string url)
        {
            try
            {
                // Reads the per-user http UserChoice ProgId and picks an executable name by
                // substring match, falling back to the default name. The URL is passed as the
                // process argument. Failures, such as a missing executable, are only logged.
                string browserName = "chrome.exe";
                using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\http\\UserChoice"))
                {
                    if (userChoiceKey != null)
                    {
                        object progIdValue = userChoiceKey.GetValue("Progid");
                        if (progIdValue != null)
                        {
                            if (progIdValue.ToString().ToLower().Contains("firefox"))
                                browserName = "firefox.exe";
                            else if (progIdValue.ToString().ToLower().Contains("iexplore"))
                                browserName = "iexplore.exe";
                        }
                    }
                }
                Process.Start(new ProcessStartInfo(browserName, url));
            }
            catch (Exception exception)
            {
                ExceptionHandler.WriteLog(string.Format(" Method LaunchBrowser() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
            }
        }

        private void Hyperlink_Documentation(object sender, RoutedEventArgs e)
        {
            LaunchBrowser(Constant.DocumentationURL);
        }

        private void Hyperlink_PackageQuality(object sender, RoutedEventArgs e)
        {
            LaunchBrowser(Constant.PackageQualityURL);
        }

        private void Hyperlink_Forum(object sender, RoutedEventArgs e)
        {
            LaunchBrowser(Constant.ForumURL);
        }

        private void Hyperlink_productpage(object sender, RoutedEventArgs e)
        {
            try
            {
                LaunchBrowser(Constant.ProductPageURL);
                // Marking the routed event handled stops it from bubbling to parent elements after
                // the browser is launched.
                e.Handled = true;
            }
            catch (Exception exception)
            {
                ExceptionHandler.WriteLog(string.Format(" Event Hyperlink_productpage() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
            }
        }

        private void Hyperlink_Datasheet(object sender, RoutedEventArgs e)
        {
            try
            {
                LaunchBrowser(Constant.DatasheetURL);
                e.Handled = true;
            }
            catch (Exception exception)
            {
                ExceptionHandler.WriteLog(string.Format(" Event Hyperlink_datasheet() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
            }
        }

        private void Hyperlink_Buyparametric(object sender, RoutedEventArgs e)
        {
            try
            {
                LaunchBrowser(Constant.BuyParametricsURL);
                e.Handled = true;
            }
            catch (Exception exception)
            {
                ExceptionHandler.WriteLog(string.Format(" Event Hyperlink_buyparametric() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Environment.Exit ends the process even while timers, pool tasks or the LCD update
            // thread are still running.
            Environment.Exit(0);
        }

        /// <summary>
        /// Runs only while connected. A reply whose first character is '1' succeeds, and its second
        /// space-separated field is the slave address text. For example, "1 0x39" sets A1 index 0
        /// and A0 index 1. EVK values containing "IMX8MMini" update the combos without posting a
        /// success status.
        /// </summary>
        private void GetALLSettingValues()//slaveaddress
        {
            if (IsCardConnected)
            {
                try
                {
                    UartSerial.SendCommand(Utility.Utility.FormatCommand("", Constant.Command.Get_System_Settings));
                    string response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Get_System_Settings, false);
                    if (string.IsNullOrEmpty(response))
                    {
                        Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Get System Settings: Timeout", false);
                    }
                    else
                    {
                        string responsedata = Utility.Utility.ParseResponseForSetting(response, Constant.Command.Get_System_Settings).Trim();
                        // An empty parsed payload makes this index throw. The catch then logs it
                        // and reports a read failure.
                        if (responsedata[0] == '1')
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (Evk.SelectedValue.ToString().Contains("IMX8MMini"))
                                {
                                    var values = responsedata.Split(' ');
                                    UpdateSlaveAddress(values[1]);
                                } else
                                {
                                    var values = responsedata.Split(' ');
                                    UpdateSlaveAddress(values[1]);
                                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Loaded system successfully", true);
                                }
                            

                            });
                            
                        }
                        else
                        {
                            Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Read Failed: Unable to get system setting", false);
                        }
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHandler.WriteLog(string.Format(" Method GetALLSettingValues() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
                    Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Read Failed: Unable to get system setting", false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mainViewModel.LoaderVisibility = Visibility.Collapsed;
                    });
                }
            }

        }
        /// <summary>
        /// The first table row with matching address text sets the combos, A1 before A0. An unknown
        /// address leaves both combos unchanged.
        /// </summary>
        public void UpdateSlaveAddress(string SlaveAddress)
        {
            SlaveAddress SlaveAddressItem = SlaveAddresses.Where(x => x.Address == SlaveAddress).FirstOrDefault();
            if (SlaveAddressItem != null)
            {
                cmba1.SelectedIndex = SlaveAddressItem.A1;
                cmba0.SelectedIndex = SlaveAddressItem.A0;
            }
        }
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles from ComboBoxes and other
            // selectors inside the tabs. Only changes raised by maintab itself are handled.
            if (e.OriginalSource == maintab)
            {
                TabControl tabctl = (TabControl)sender;

                TabItem tabselected = (TabItem)tabctl.SelectedValue;
                // Settings tab: reloads settings from the card, fills the port list only when it
                // is empty, and reassigns the board and EVK lists. The handler is detached so that
                // setting SelectedIndex does not re-enter.
                if (tabselected.Header.ToString() == "SETTINGS")
                {
                    maintab.SelectionChanged -= TabControl_SelectionChanged;
                    GetALLSettingValues();
                    if (comport.Items.Count == 0)
                    {

                        var streams = SerialPort.GetPortNames();
                        if (streams.Length == 0)
                        {
                            comport.ItemsSource = new List<string> { "Not Selected" };
                            comport.SelectedIndex = 0;
                        }
                        else
                        {
                            comport.ItemsSource = streams;
                            comport.SelectedIndex = 0;
                        }
                    }
                    board.ItemsSource = Constant.BoardList;
                    Evk.ItemsSource = Constant.eVKList;
                    maintab.SelectedIndex = 3;
                    maintab.SelectionChanged += TabControl_SelectionChanged;
                }




                if (tabselected.Header.ToString() == "Display Data")
                {
                    maintab.SelectionChanged -= TabControl_SelectionChanged;

                    maintab.SelectedIndex = 1;
                    // Display_data is kept across tab switches unless a reset or disconnect marked
                    // it stale. Display_control and Debug_Read are rebuilt on every visit.
                    if (!Constant.IsDisplay_DataLoaded)
                        tabdisplay_data.Content = new Display_data();
                    maintab.SelectionChanged += TabControl_SelectionChanged;
                }

                if (tabselected.Header.ToString() == "Display Control")
                {
                    maintab.SelectionChanged -= TabControl_SelectionChanged;
                    maintab.SelectedIndex = 0;
                    tabdisplay_control.Content = new Display_control();
                    maintab.SelectionChanged += TabControl_SelectionChanged;
                }
                if (tabselected.Header.ToString() == "Debug")
                {
                    maintab.SelectionChanged -= TabControl_SelectionChanged;
                    maintab.SelectedIndex = 2;
                    tabdebug.Content = new Debug_Read();
                    maintab.SelectionChanged += TabControl_SelectionChanged;
                }

            }
        }
        private void Board_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Stores the board and retitles the window, then swaps DataContext for a new
                // MainViewModel, so bindings see a fresh view model on every board change. Any
                // exception, such as an empty selection, is ignored.
                Constant.BoardSelected = board.SelectedItem.ToString();
                Title = Constant.BoardSelected + " Evaluation Application " + Constant.Version;
                if (board.SelectedItem.ToString() == Constant.Boards.PCA8561AHN.ToString())
                {
                    // For this one board value, a still-running LCD update thread is aborted.
                    stoprunningthread();
                }
                SQLliteCommands sQLlite = new SQLliteCommands();


                mainViewModel = new MainViewModel()
                {
                    BoardSelected = board.SelectedItem.ToString()
                };
                DataContext = mainViewModel;
            }
            catch (Exception)
            {

            }
        }

        private void Evk_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Constant.EvkSelected = Evk.SelectedValue.ToString();
        }


        //Method to Update LCD

        private string lcdValue;
        public void update_lcd(string Value)
        {
            // The previous update thread is aborted before a new one starts, and an update that
            // runs after a newer call to update_lcd is skipped, so the most recent value stays.
            lcdValue = Value;
            stoprunningthread();
            lcdThread = new Thread(new ThreadStart(() => updatelcd(Value)));
            lcdThread.Start();

        }
        /// <summary>
        /// Hops from the new thread to a pool task and then onto the dispatcher. Red or gray is
        /// chosen from IsDisplayEnabled when painting, not when update_lcd was called.
        /// </summary>
        private void updatelcd(string value)
        {
            var converter = new System.Windows.Media.BrushConverter();
            Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (value != lcdValue)
                        return;
                    if (IsDisplayEnabled)
                    {
                        Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#ff0000");
                    
                    }
                    else
                    {
                        Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#808080");
                    }
                    Lcd.Value = value;
                    
                });
            });
        }

        /// <summary>
        /// Paints asynchronously: callers return before the fills change, and IsDisplayEnabled is
        /// read when the dispatcher runs the lambda. Each flag picks red or gray; while the display
        /// is disabled, all four accents are gray.
        /// </summary>
        public void updateaccent(bool value1, bool value2, bool value3, bool value4)
        {
            var converter = new System.Windows.Media.BrushConverter();
             Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (IsDisplayEnabled)
                    {
                        if (value1)
                            accent1.Fill = (Brush)converter.ConvertFromString("#ff0000");
                        else
                            accent1.Fill = (Brush)converter.ConvertFromString("#808080");

                        if (value2)
                            accent2.Fill = (Brush)converter.ConvertFromString("#ff0000");
                        else
                            accent2.Fill = (Brush)converter.ConvertFromString("#808080");

                        if (value3)
                            accent3.Fill = (Brush)converter.ConvertFromString("#ff0000");
                        else
                            accent3.Fill = (Brush)converter.ConvertFromString("#808080");

                        if (value4)
                            accent4.Fill = (Brush)converter.ConvertFromString("#ff0000");
                        else
                            accent4.Fill = (Brush)converter.ConvertFromString("#808080");
                    }
                    else
                    {
                        accent1.Fill = (Brush)converter.ConvertFromString("#808080");
                        accent2.Fill = (Brush)converter.ConvertFromString("#808080");
                        accent3.Fill = (Brush)converter.ConvertFromString("#808080");
                        accent4.Fill = (Brush)converter.ConvertFromString("#808080");
                    }
                });
            });
        }


        public void ResetLCD()
        {
            try
            {
                // Marshals itself onto the UI thread, so any thread can call it. It stops
                // blinking, turns the display off, blanks the text and clears the saved accents.
                // Both address combos go to index 0, which the table maps to "0x38".
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Timer_blinking.Stop();
                    DisplayOnOFF(false);
                    update_lcd("    ");
                    MainWindow.Accent.Accent1 = false;
                    MainWindow.Accent.Accent2 = false;
                    MainWindow.Accent.Accent3 = false;
                    MainWindow.Accent.Accent4 = false;
                    cmba0.SelectedIndex = 0;
                    cmba1.SelectedIndex = 0;

                });

            }
            catch (Exception)
            {

            }
        }

        public void DisplayOnOFF(bool enable)
        {
            var converter = new System.Windows.Media.BrushConverter();
            try { 
            // Set before the paint calls, so the updateaccent and updatelcd work they queue sees
            // the new state. On restores the saved accents and paints red; off paints everything
            // gray.
            IsDisplayEnabled = enable;

          
                if (enable == true)
                {
                        updateaccent(MainWindow.Accent.Accent1, MainWindow.Accent.Accent2, MainWindow.Accent.Accent3, MainWindow.Accent.Accent4);
                        Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#ff0000");
             
                }  
            else
                {
                    updateaccent(false, false, false, false);
                    Lcd.SelectedFillBrush = (Brush)converter.ConvertFromString("#808080");
                    

                }
              }
              catch (Exception e)
              {
                ExceptionHandler.HandleException("DisplayOnOFF " + e.Message);
              }

        }


        // Method to stop running thread

        public void stoprunningthread()
        {
            // Aborts each tracked thread that is still alive and clears its field. A thread that
            // has already finished stays referenced until it is replaced.
            if (thr != null)
            {
                if (thr.IsAlive)
                {
                    thr.Abort();
                    thr = null;
                }
            }
            if (lcdThread != null)
            {
                if (lcdThread.IsAlive)
                {
                    lcdThread.Abort();
                    lcdThread = null;
                }
            }
        }
        #endregion


        private void Refresh_Comport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The source is cleared and rebuilt from the current port names. When there are
                // none, a single "Not Selected" placeholder is listed and selected.
                comport.ItemsSource = null;
                var streams = SerialPort.GetPortNames();
                if (streams.Length == 0)
                {
                    comport.ItemsSource = new List<string> { "Not Selected" };
                    comport.SelectedIndex = 0;
                }
                else
                {
                    comport.ItemsSource = streams;
                    comport.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {

            }
        }

        private void cmba2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // Looks up the row for the current A1/A0 index pair. An index of -1 matches no
                // row, so reading Address throws, the exception is ignored and the label keeps its
                // previous address.
                SlaveAddress SlaveAddressItem = SlaveAddresses.Where(x => x.A1 == cmba1.SelectedIndex && x.A0 == cmba0.SelectedIndex).FirstOrDefault();
                lblslaveadd.Content = SlaveAddressItem.Address;
            }
            catch (Exception)
            {
            }
        }

        public void LoadSlaveAddresses()
        {
            try
            {
                // Four rows, one per A1/A0 pair, counting up from "0x38" with A1 as the higher
                // bit. For example, A1=1, A0=0 gives "0x3A".
                SlaveAddresses.Add(new SlaveAddress { A1 = 0, A0 = 0, Address = "0x38" });
                SlaveAddresses.Add(new SlaveAddress { A1 = 0, A0 = 1, Address = "0x39" });
                SlaveAddresses.Add(new SlaveAddress { A1 = 1, A0 = 0, Address = "0x3A" });
                SlaveAddresses.Add(new SlaveAddress { A1 = 1, A0 = 1, Address = "0x3B" });
            }
            catch (Exception)
            {
            }
        }

        private void BtnSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsCardConnected)
                {

                    string response = string.Empty;
                    // This click handler already runs on the UI thread, so Dispatcher.Invoke runs
                    // the body synchronously. response is therefore filled before it is checked
                    // below.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mainViewModel = (MainViewModel)DataContext;
                        mainViewModel.LoaderVisibility = Visibility.Visible;
                        string commandstring = lblslaveadd.Content.ToString();
                        // Sends the label's address text as the Set_System_Settings payload and
                        // waits up to Constant.Timeout for the reply.
                        UartSerial.SendCommand(Utility.Utility.FormatCommand(commandstring, Constant.Command.Set_System_Settings));
                        response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Set_System_Settings, false);
                     });

                    if (string.IsNullOrEmpty(response))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Set all Setting Failed: Timeout", false);
                        });
                     }
                    else
                    {
                        string responsedata = Utility.Utility.ParseResponseForSetting(response, Constant.Command.Set_System_Settings);

                        // A parsed payload whose first character is '1' counts as success; any
                        // other first character is reported as a failed set.
                        if (responsedata[0] == '1')
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Set all Setting Success", true);
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Set Failed: Unable to set Setting Value", false);
                            });
                        }

                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mainViewModel.LoaderVisibility = Visibility.Hidden;
                    });


                }
                else
                {
                    MessageBox.Show("Unable to Connect with Daughter Card", "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.WriteLog(string.Format(" Event Btnsetall_Click() In MainWindow: {0} @ {1}", exception.StackTrace, DateTime.Now));
                Utility.Utility.StatusUpdate(((MainViewModel)DataContext), "Set Failed: Unable to set Setting Value", false);
            }
            // Runs after every outcome, including the not-connected message and the catch, leaving
            // the loader Collapsed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                mainViewModel.LoaderVisibility = Visibility.Collapsed;
            });
        }
       
    }
}
