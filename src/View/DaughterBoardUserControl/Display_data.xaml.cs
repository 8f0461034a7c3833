/*
 * Builds a write of display registers 0x04 to 0x0F from four character choices and four accent
 * boxes, then sends it over the serial link. When the chip accepts every register, it updates the
 * main window's LCD mirror and the shared accent state. Each combo box lists one table whose rows
 * hold a hex byte for every register, and ReadData ORs the four chosen rows column by column
 * before adding the accent bits. The click handler reads the controls and shows results on the UI
 * dispatcher, while the serial wait runs on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using QUALEDOR.Utility;
using QUALEDOR.ViewModel;

namespace QUALEDOR.View.DaughterBoardUserControl
{
    /// <summary>
    /// Control to write characters and accents to the four LCD positions (registers 0x04-0x0F).
    /// </summary>
    public partial class Display_data : UserControl
    {
        #region Local Varibale Declaration.
        /// <summary>
        /// The display bytes that the characters leave free; bit 0 of each is one accent, in order.
        /// </summary>
        private readonly string[] AccentAddresses = { "0x06", "0x09", "0x0C", "0x0F" };
        #endregion

        #region Constructor

        public Display_data()
        {
            InitializeComponent();
            cmb_display1.ItemsSource = SQLliteCommands.Display1List;
            cmb_display2.ItemsSource = SQLliteCommands.Display2List;
            cmb_display3.ItemsSource = SQLliteCommands.Display3List;
            cmb_display4.ItemsSource = SQLliteCommands.Display4List;
            // Row 0 of every table is the space, so each position starts blank.
            cmb_display1.SelectedIndex = 0;
            cmb_display2.SelectedIndex = 0;
            cmb_display3.SelectedIndex = 0;
            cmb_display4.SelectedIndex = 0;
        }
        #endregion

        #region Write Data To Card.
        /// <summary>
        /// Event for Write Data to Card.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btnwrite_Click(object sender, RoutedEventArgs e)
        {
            // Filled by the first dispatcher call and used by every later one, all of which run on
            // the UI thread in order.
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
                    // The controls are read on the UI thread; the serial wait runs on this one.
                    var rows = Application.Current.Dispatcher.Invoke(() => new List<SQLliteCommands.Display>
                    {
                        (SQLliteCommands.Display)cmb_display1.SelectedItem,
                        (SQLliteCommands.Display)cmb_display2.SelectedItem,
                        (SQLliteCommands.Display)cmb_display3.SelectedItem,
                        (SQLliteCommands.Display)cmb_display4.SelectedItem
                    });
                    // IsChecked is nullable, so an indeterminate box counts as unchecked.
                    bool[] accents = Application.Current.Dispatcher.Invoke(() => new[] { chk_accent1.IsChecked == true, chk_accent2.IsChecked == true, chk_accent3.IsChecked == true, chk_accent4.IsChecked == true });
                    UartSerial.SendCommand(Utility.Utility.FormatCommand(ReadData(rows, accents), Constant.Command.Write));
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
                            // Every register in the reply must come back with status 1; a single
                            // failure leaves the mirror and the accent state untouched.
                            if (responses != null && responses.Where(x => x.Status == false).Count() == 0 && responses.Count > 0)
                            {
                                // The main window's mirror shows what the chip accepted.
                                var win = (MainWindow)Window.GetWindow(this);
                                // Characters are joined in position order, so choosing A, B, C and
                                // D shows "ABCD", and a blank choice shows a space.
                                win.update_lcd(string.Concat(rows.Select(x => x.Character)));
                                // The static accent flags are set together with the mirror, so
                                // they match what the chip accepted.
                                MainWindow.Accent.Accent1 = accents[0];
                                MainWindow.Accent.Accent2 = accents[1];
                                MainWindow.Accent.Accent3 = accents[2];
                                MainWindow.Accent.Accent4 = accents[3];
                                win.updateaccent(accents[0], accents[1], accents[2], accents[3]);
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
                    ExceptionHandler.WriteLog(string.Format(" Event Btnwrite_Click() In Display_data: {0} @ {1}", ex.StackTrace, DateTime.Now));
                }
                // Hidden through the dispatcher after both success and logged failure.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    viewmodel.LoaderVisibility = Visibility.Hidden;
                });
            });
        }

        /// <summary>
        /// Returns "0x04=hh ... 0x0F=hh": each register is its column ORed over the four selected
        /// rows, with bit 0 of the accent registers set for each checked accent.
        /// </summary>
        private string ReadData(List<SQLliteCommands.Display> rows, bool[] accents)
        {
            var registers = new List<string>();
            // This covers twelve registers, 0x04 through 0x0F inclusive. Each table row has a
            // string property named A_ plus the address, such as A_0x04.
            for (int address = 0x04; address <= 0x0F; address++)
            {
                string hexaddress = Utility.Utility.DecToHex(address);
                var column = typeof(SQLliteCommands.Display).GetProperty("A_" + hexaddress);
                // ORing the hex column over the four rows merges the bits of all positions; for A,
                // B, C and D, register 0x04 comes out as 0x64. A null selection makes GetValue
                // throw, which the click handler logs, and then nothing is sent.
                int value = rows.Aggregate(0, (current, row) => current | Convert.ToInt32((string)column.GetValue(row), 16));
                // IndexOf gives -1 for the eight non-accent registers and 0 to 3 for the accent
                // bytes, which picks the matching box. With the first box checked and ABCD chosen,
                // 0x06 goes from 0x00 to 0x01.
                int accent = Array.IndexOf(AccentAddresses, hexaddress);
                if (accent >= 0 && accents[accent])
                    value |= 0x01;
                registers.Add(hexaddress + "=" + Utility.Utility.DecToHex(value));
            }
            // The address=value pairs are joined with single spaces, the layout FormatCommand
            // frames for a write.
            return string.Join(" ", registers);
        }
        #endregion

        /// <summary>
        /// UserControl Load Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike the read view, loading only sets the button state and never writes by itself.
            btnwrite.IsEnabled = MainWindow.IsCardConnected;
        }
    }
}
