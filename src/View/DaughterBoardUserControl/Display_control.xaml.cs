/*
 * Edits and synchronizes three display-control registers on a connected card through a WPF form.
 * On a write, the form's radio buttons and combo boxes are packed into one 8-bit binary string per
 * register (0x01, 0x02, 0x03). Each string is converted to hex and all three go out in a single
 * write command; a read requests the same three addresses. Both paths wait on the serial reply on
 * a worker thread, then return to the UI thread to parse it. On full success they pass it to
 * RenderData, which unpacks the bits back into the controls and drives the main window's simulated
 * display and LED blinking. The four blink choices depend on the oscillator radio and, when it is
 * off, on the cmb_ffs index, so the list must be rebuilt before a blink index is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using QUALEDOR.Utility;
using QUALEDOR.ViewModel;
using System.Diagnostics;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Threading;
using System.Data;
using System.Reflection;
using System.Xml.Serialization;

namespace QUALEDOR.View.DaughterBoardUserControl
{
    /// <summary>
    /// Control to manage Display control device registers.
    /// </summary>
    public partial class Display_control : UserControl
    {
        #region Local Varibale Declaration.
        /// <summary>
        /// Fixed blink choices used while rdn_osc is checked. A list position is the 2-bit blink
        /// field of register 0x03, and each Key is a frequency in hertz that RenderData parses to
        /// time the LED blinking.
        /// </summary>
        List<MainWindow.KeyValuePair> Comboxitem_enable = new List<MainWindow.KeyValuePair>();
        /// <summary>
        /// Blink choices used while rdn_osc is unchecked, rebuilt by ApplyBlinkFreq for the current
        /// cmb_ffs index. The same list instance is reused, so its contents change under the combo
        /// box.
        /// </summary>
        List<MainWindow.KeyValuePair> Comboxitem_disable = new List<MainWindow.KeyValuePair>();
        #endregion

        #region Constructor

        public Display_control()
        {
            InitializeComponent();
            Comboxitem_enable.Clear();
            Comboxitem_enable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
            Comboxitem_enable.Add(new MainWindow.KeyValuePair() { Key = "0.5", Value = "blinking on, fblink = 0.5 Hz" });
            Comboxitem_enable.Add(new MainWindow.KeyValuePair() { Key = "1", Value = "blinking on, fblink = 1 Hz" });
            Comboxitem_enable.Add(new MainWindow.KeyValuePair() { Key = "2", Value = "blinking on, fblink = 2 Hz" });
            // Picks the blink list from the oscillator radio's initial XAML state. When it is
            // unchecked, the list for the current cmb_ffs index is built; SelectedIndex + 1 is
            // passed so that ApplyBlinkFreq's x equals the index.
            if (rdn_osc.IsChecked == true)
            {
                cmb_blink.ItemsSource = Comboxitem_enable;
            }
            else
            {
                ApplyBlinkFreq(cmb_ffs.SelectedIndex + 1);
            }
            // Starts on the first entry, which is blinking off in every list.
            cmb_blink.SelectedIndex = 0;
        }
        #endregion

        /// <summary>
        /// Function to Apply LED Blinking Frequency based on assigned value.
        /// </summary>
        /// <param name="i">Selected Value</param>
        public void ApplyBlinkFreq(int i)
        {
            // Saved before the source is cleared, because clearing drops the selection; restoring
            // it keeps the same blink position when cmb_ffs changes. For example, position 1 reads
            // 1 Hz for index 7 and 8 Hz for index 0.
            int tempselectedindex = cmb_blink.SelectedIndex;
            Comboxitem_disable.Clear();
            // Callers pass SelectedIndex + 1, so x is the cmb_ffs index 0 to 7. Any other value,
            // such as -1 with nothing selected, matches no branch and leaves the list empty.
            int x = i - 1;
            // Each branch adds four entries with blinking off first, one per value of the 2-bit
            // blink field written by command_address3.
            if (x == 0)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "8", Value = "blinking on, fblink = 8 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "16", Value = "blinking on, fblink = 15.625 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "32", Value = "blinking on, fblink = 31.5 Hz" });
            }
            if (x == 1)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "4", Value = "blinking on, fblink = 4 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "8", Value = "blinking on, fblink = 8 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "16", Value = "blinking on, fblink = 16 Hz" });
            }
            if (x == 2)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "2.7", Value = "blinking on, fblink = 2.67 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "5", Value = "blinking on, fblink = 5.3 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "10.6", Value = "blinking on, fblink = 10.6 Hz" });
            }
            if (x == 3)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "2", Value = "blinking on, fblink = 2 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "4", Value = "blinking on, fblink = 4 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "8", Value = "blinking on, fblink = 8 Hz" });
            }
            if (x == 4)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "1.6", Value = "blinking on, fblink = 1.6 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "3.2", Value = "blinking on, fblink = 3.2 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "6.4", Value = "blinking on, fblink = 6.4 Hz" });
            }
            if (x == 5)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "1.3", Value = "blinking on, fblink = 1.33 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "2.5", Value = "blinking on, fblink = 2.66 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "5.3", Value = "blinking on, fblink = 5.32 Hz" });
            }
            if (x == 6)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "1.2", Value = "blinking on, fblink = 1.15 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "2.3", Value = "blinking on, fblink = 2.3 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "4.5", Value = "blinking on, fblink = 4.55 Hz" });
            }
            if (x == 7)
            {
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "0", Value = "blinking off, fblink = 0 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "1", Value = "blinking on, fblink = 1 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "2", Value = "blinking on, fblink = 2 Hz" });
                Comboxitem_disable.Add(new MainWindow.KeyValuePair() { Key = "4", Value = "blinking on, fblink = 4 Hz" });
            }
            // Assigning the same list instance again would not count as a property change, so the
            // source is cleared first to make the combo box re-read the rebuilt items.
            cmb_blink.ItemsSource = null;
            cmb_blink.ItemsSource = Comboxitem_disable;
            cmb_blink.SelectedIndex = tempselectedindex;
        }
        #region Read Data From Card.
        /// <summary>
        /// Event for Write Data to Card.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btnwrite_Click(object sender, RoutedEventArgs e)
        {
            string command = string.Empty;
            MainViewModel viewmodel = null;
            // The control reads and the rendering are marshalled to the UI thread, because ReadData
            // reads controls and RenderData sets them; the serial wait runs on the worker thread.
            Task.Run(() =>
            {
                // The DataContext is read and the loader shown on the UI thread. viewmodel is
                // captured for the later status messages and for hiding the loader.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    viewmodel = (MainViewModel)this.DataContext;
                    viewmodel.LoaderVisibility = Visibility.Visible;
                });
                try
                {
                    command = Application.Current.Dispatcher.Invoke(() => ReadData());
                    // One command carries all three register assignments built by ReadData,
                    // formatted as a write.
                    UartSerial.SendCommand(Utility.Utility.FormatCommand(command, Constant.Command.Write));
                    // Blocks the worker thread until a reply arrives or Constant.Timeout elapses;
                    // a null or empty result is reported as a failed write.
                    var response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Write, false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (string.IsNullOrEmpty(response))
                        {
                            Utility.Utility.StatusUpdate(viewmodel, "Write Failed", false);
                        }
                        else
                        {
                            var responses = Utility.Utility.ParseResponse(response, Constant.Command.Write);
                            // Success needs a non-empty parsed list with no entry whose Status is
                            // false. A single failed register marks the whole write failed, and
                            // then nothing is rendered.
                            if (responses != null && responses.Where(x => x.Status == false).Count() == 0 && responses.Count > 0)
                            {
                                // The write reply is rendered back, so the form and the main
                                // window's simulated display follow the values the card reported
                                // rather than the values typed.
                                RenderData(responses);
                                Utility.Utility.StatusUpdate(viewmodel, "Write Successful", true);
                            }
                            else
                            {
                                Utility.Utility.StatusUpdate(viewmodel, "Write Failed", false);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions from the serial exchange or the UI-thread work are only logged;
                    // execution continues so the loader is still hidden.
                    ExceptionHandler.WriteLog(string.Format(" Event CommandWrite_Click() In Date_Time_xaml: {0} @ {1}", ex.StackTrace, DateTime.Now));
                }
                // Reached after both success and a caught failure, so the loader is hidden
                // whatever the outcome.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    viewmodel.LoaderVisibility = Visibility.Hidden;
                });
            });
            
        }

        public string ReadData()
        {
            try
            {
                string command = string.Empty;
                // Each helper returns an 8-character bit string with the most significant bit
                // first.
                string command1 = command_address1();
                string command2 = command_address2();
                string command3 = command_address3();
                // Produces space-separated address=hex pairs for 0x01, 0x02 and 0x03, in that
                // order.
                command += "0x01=" + Utility.Utility.BinToHex(command1) + " " + "0x02=" + Utility.Utility.BinToHex(command2) + " " + "0x03=" + Utility.Utility.BinToHex(command3);
                return command;
            }
            catch (Exception)
            {
                // Any failure yields an empty string rather than a partial command; Btnwrite_Click
                // sends whatever is returned.
                return string.Empty;
            }
        }

        private string command_address1()
        {
            // Bits 7 to 5 are zero, bits 4 to 2 hold the cmb_ffs index, bit 1 is 0 when rdn_osc is
            // checked, and bit 0 is 1 when rdn_coe is checked. For example, index 5 with rdn_osc
            // checked and rdn_coe unchecked gives 000 + 101 + 0 + 0 = 00010100.
            string command = "000"; //RESETED FOR ADDRESS 0X01
            // Expects an index of 0 to 7 so this field stays three digits and the string stays
            // eight characters; RenderData reads the same three characters back at positions 3 to
            // 5.
            command += Convert.ToString(cmb_ffs.SelectedIndex, 2).PadLeft(3, '0');
            // Inverted sense: a checked oscillator radio writes 0.
            command += (rdn_osc.IsChecked == true ? "0" : "1");
            command += (rdn_coe.IsChecked == true ? "1" : "0");
            return command;
        }

        private string command_address2()
        {
            // Layout: three zero bits, rdn_pds inverted at position 3, two zero bits, rdn_bms
            // inverted at position 6 and rdn_de direct at position 7. RenderData reads these same
            // positions.
            string command = "000";//RESETED FOR ADDRESS 0X02
            command += (rdn_pds.IsChecked == true ? "0" : "1");
            command += "00";
            command += (rdn_bms.IsChecked == true ? "0" : "1");
            command += (rdn_de.IsChecked == true ? "1" : "0");
            return command;
        }

        private string command_address3()
        {
            // Layout: five zero bits, the 2-bit blink list position at positions 5 and 6, and
            // rdn_ims inverted at position 7. For example, blink position 3 with rdn_ims checked
            // gives 00000 + 11 + 0 = 00000110.
            string command = "00000"; //RESETED FOR ADDRESS 0X03
            command += Convert.ToString(cmb_blink.SelectedIndex, 2).PadLeft(2, '0');
            command += (rdn_ims.IsChecked == true ? "0" : "1");
            return command;
        }

        private void RenderData(List<ResponseFormat> responses)
        {
            // Any exception, including a malformed value, ends rendering silently; controls
            // already set keep their new values.
            try
            {
                // A register is applied only if it is present in the reply and its Status is true;
                // a missing register leaves its controls as they were.
                ResponseFormat response1 = responses.Where(x => x.Address == "0x01").FirstOrDefault();
                if (response1 != null)
                {
                    if (response1.Status)
                    {
                        // The positions below expect HextoBinary to return at least eight
                        // characters, most significant bit first, matching the strings built by
                        // the command_address methods.
                        string Binary = Utility.Utility.HextoBinary(response1.Value);
                        // Setting the index raises cmb_ffs_SelectionChanged while rdn_osc still
                        // holds its old state, so the blink list is rebuilt again below once
                        // rdn_osc is updated.
                        cmb_ffs.SelectedIndex = Utility.Utility.BinToDec(Binary.Substring(3, 3));
                        rdn_osc.IsChecked = Convert.ToInt32(Binary.Substring(6, 1)) == 0;
                        // Register 0x01 is handled before 0x03, so the blink list matches the new
                        // oscillator and frequency settings before the 0x03 blink position is
                        // applied to it.
                        if (rdn_osc.IsChecked == true)
                        {
                            cmb_blink.ItemsSource = Comboxitem_enable;
                        }
                        else
                        {
                            ApplyBlinkFreq(cmb_ffs.SelectedIndex + 1);
                        }
                        // Both radios of each pair are set from the same bit, so the pair ends in
                        // opposite states.
                        rdn_osc_disable.IsChecked = Convert.ToInt32(Binary.Substring(6, 1)) == 1;
                        rdn_coe.IsChecked = Convert.ToInt32(Binary.Substring(7, 1)) != 0;
                        // The != form means a set bit 7 checks rdn_coe and unchecks
                        // rdn_coe_disable.
                        rdn_coe_disable.IsChecked = Convert.ToInt32(Binary.Substring(7, 1)) != 1;
                    }
                }
                ResponseFormat response2 = responses.Where(x => x.Address == "0x02").FirstOrDefault();
                if (response2 != null)
                {
                    if (response2.Status)
                    {
                        string Binary = Utility.Utility.HextoBinary(response2.Value);
                        rdn_pds.IsChecked = Convert.ToInt32(Binary.Substring(3, 1)) == 0;
                        rdn_pds_disable.IsChecked = Convert.ToInt32(Binary.Substring(3, 1)) == 1;
                        rdn_bms.IsChecked = Convert.ToInt32(Binary.Substring(6, 1)) == 0;
                        rdn_bms_disable.IsChecked = Convert.ToInt32(Binary.Substring(6, 1)) == 1;
                        rdn_de.IsChecked = Convert.ToInt32(Binary.Substring(7, 1)) != 0;
                        rdn_de_disable.IsChecked = Convert.ToInt32(Binary.Substring(7, 1)) != 1;
                        // Turns the main window's simulated display on or off from the
                        // display-enable bit. RenderData is already called on the UI thread, so
                        // this Invoke runs synchronously.
                        Application.Current.Dispatcher.Invoke(() => 
                        {
                            var win = (MainWindow)Window.GetWindow(this);
                            win.DisplayOnOFF((bool)rdn_de.IsChecked);
                        });
                    }
                }
                ResponseFormat response3 = responses.Where(x => x.Address == "0x03").FirstOrDefault();
                if (response3 != null)
                {
                    if (response3.Status)
                    {
                        string Binary = Utility.Utility.HextoBinary(response3.Value);
                        // Selects within whichever blink list is now current; for example, bits 10
                        // pick the third entry.
                        cmb_blink.SelectedIndex = Utility.Utility.BinToDec(Binary.Substring(5, 2));
                        rdn_ims.IsChecked = Convert.ToInt32(Binary.Substring(7, 1)) == 0;
                        rdn_ims_disable.IsChecked = Convert.ToInt32(Binary.Substring(7, 1)) == 1;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var win = (MainWindow)Window.GetWindow(this);
                            MainWindow.KeyValuePair selecteditem = (MainWindow.KeyValuePair)cmb_blink.SelectedItem;
                            if ((bool)rdn_de.IsChecked)
                            {
                                // Keys are in hertz, so 1000 divided by the key is the blink
                                // period in milliseconds, and half of it is passed to BlinkingLED;
                                // key 2 gives 500, then 250. The invariant culture makes keys such
                                // as 2.7 parse with a dot on any system locale. Double division by
                                // a key of 0 gives infinity rather than throwing.
                                double freq = 1000 / double.Parse(selecteditem.Key, System.Globalization.CultureInfo.InvariantCulture);
                                win.BlinkingLED(freq / 2);
                            }
                            else
                            {
                                // With the display disabled, the LED blinking stops regardless of
                                // the blink selection.
                                win.StopBlinkingLED();
                            }
                        });

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var win = (MainWindow)Window.GetWindow(this);
                            win.DisplayOnOFF((bool)rdn_de.IsChecked);
                        });

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event for Read Data from Card.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btnread_Click(object sender, RoutedEventArgs e)
        {
            string command = string.Empty;
            MainViewModel viewmodel = null;
            Task.Run(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        viewmodel = (MainViewModel)this.DataContext;
                        viewmodel.LoaderVisibility = Visibility.Visible;
                    });
                    // The same three registers that Btnwrite_Click writes, requested in one read.
                    command = "0x01 0x02 0x03";
                    UartSerial.SendCommand(Utility.Utility.FormatCommand(command.Trim(), Constant.Command.Read));
                    var response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Read, false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (string.IsNullOrEmpty(response))
                        {
                            // A null or empty reply is reported as a timeout.
                            Utility.Utility.StatusUpdate((MainViewModel)this.DataContext, "Read Failed: Timeout", false);
                        }
                        else
                        {
                            var responses = Utility.Utility.ParseResponse(response, Constant.Command.Read);
                            // Same all-or-nothing rule as the write path: one failed register
                            // means nothing is rendered.
                            if (responses != null && responses.Where(x => x.Status == false).Count() == 0 && responses.Count > 0)
                            {
                                RenderData(responses);
                                Utility.Utility.StatusUpdate((MainViewModel)this.DataContext, "Read Success", true);
                            }
                            else
                            {
                                Utility.Utility.StatusUpdate((MainViewModel)this.DataContext, "Read Failed: Unable to get Value", false);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    ExceptionHandler.WriteLog(string.Format(" Event CommandRead_Click() In Date_Time_xaml: {0} @ {1}", ex.StackTrace, DateTime.Now));
                }
                // Unlike the other handlers, this hides the loader directly from the worker thread
                // rather than through Dispatcher.Invoke, after either success or a logged failure.
                viewmodel.LoaderVisibility = Visibility.Hidden;
            });

        }
        #endregion

        #region Software Reset

        /// <summary>
        /// Event for Software reset for Display Module.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string command = string.Empty;
            MainViewModel viewmodel = null;
            Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    viewmodel = (MainViewModel)this.DataContext;
                    viewmodel.LoaderVisibility = Visibility.Visible;
                });
                try
                {
                    // A fixed bit pattern is written to register 0x00, which is outside the three
                    // registers the form edits.
                    command = "0x00=" + Utility.Utility.BinToHex("00101100");
                    UartSerial.SendCommand(Utility.Utility.FormatCommand(command, Constant.Command.Write));
                    var response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Write, false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (string.IsNullOrEmpty(response))
                        {
                            Utility.Utility.StatusUpdate(viewmodel, "Software Reset Failed", false);
                        }
                        else
                        {
                            var responses = Utility.Utility.ParseResponse(response, Constant.Command.Write);
                            if (responses != null && responses.Where(x => x.Status == false).Count() == 0 && responses.Count > 0)
                            {
                                Utility.Utility.StatusUpdate(viewmodel, "Software Reset Successful", true);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Clears the shared loaded flag and resets the main window's
                                    // simulated LCD before the registers are re-read.
                                    Constant.IsDisplay_DataLoaded = false;
                                    var win = (MainWindow)Window.GetWindow(this);
                                    win.ResetLCD();
                                });
                                // Raising the Read click starts a fresh read on its own worker
                                // task, so the form then shows the card's register values after
                                // the reset.
                                btnread.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                            else
                            {
                                Utility.Utility.StatusUpdate(viewmodel, "Software Reset Failed", false);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    ExceptionHandler.WriteLog(string.Format(" Event CommandWrite_Click() In Date_Time_xaml: {0} @ {1}", ex.StackTrace, DateTime.Now));
                }
                // Runs after both success and a caught failure, so the loader is always hidden at
                // the end of this task.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    viewmodel.LoaderVisibility = Visibility.Hidden;
                });
            });

        }
        #endregion

        /// <summary>
        /// UserControl Load Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire each time the control enters the visual tree, so a connected card is
            // re-read whenever the control is shown. Without a card, all three buttons stay
            // disabled.
            if (MainWindow.IsCardConnected)
            {
                btnread.IsEnabled = true;
                btnreset.IsEnabled = true;
                btnwrite.IsEnabled = true;
                btnread.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            else
            {
                btnread.IsEnabled = false;
                btnreset.IsEnabled = false;
                btnwrite.IsEnabled = false;
            }
        }

        /// <summary>
        /// RadioButton Selection Change Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rdn_osc_Click(object sender, RoutedEventArgs e)
        {
            // With the oscillator checked, the fixed list is used and the coe choice is allowed.
            // Unchecked, the per-cmb_ffs list is used, the coe panel is locked and rdn_coe_disable
            // is forced, so command_address1 then writes a 0 coe bit.
            if (rdn_osc.IsChecked == true)
            {
                cmb_blink.ItemsSource = Comboxitem_enable;
                stkcoe.IsEnabled = true;
                grpnote.Visibility = Visibility.Collapsed;
            }
            else
            {
                ApplyBlinkFreq(cmb_ffs.SelectedIndex + 1);
                stkcoe.IsEnabled = false;
                rdn_coe_disable.IsChecked = true;
                grpnote.Visibility = Visibility.Visible;
            }
            // Resets to the first entry, blinking off, because the same positions mean different
            // frequencies in the newly chosen list.
            cmb_blink.SelectedIndex = 0;
        }

        private void cmb_ffs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the oscillator-off list depends on cmb_ffs, so the fixed list is left alone.
            // Comparing with false also skips the indeterminate null state.
            if (rdn_osc.IsChecked == false)
            {
                ApplyBlinkFreq(cmb_ffs.SelectedIndex + 1);
            }
        }
    }
}
