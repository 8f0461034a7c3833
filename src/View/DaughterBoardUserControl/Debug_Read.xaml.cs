/*
 * Reads registers 0x01 to 0x0F back from the chip over the serial link and shows the parsed
 * replies in the grid. The click handler runs the send and the wait on a pool thread and passes
 * every view model and control access to the UI dispatcher. The loader is shown for the length of
 * the job. Loading the control starts a read by itself when a card is connected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using QUALEDOR.Utility;
using QUALEDOR.ViewModel;

namespace QUALEDOR.View.DaughterBoardUserControl
{
    /// <summary>
    /// Control to read back every register of the chip.
    /// </summary>
    public partial class Debug_Read : UserControl
    {
        #region Constructor

        public Debug_Read()
        {
            InitializeComponent();
        }
        #endregion

        #region Read Data from Card.
        /// <summary>
        /// Event for Read Data from Card.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btnread_Click(object sender, RoutedEventArgs e)
        {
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
                    // Every register of the chip that can be read.
                    string command = "0x01 0x02 0x03 0x04 0x05 0x06 0x07 0x08 0x09 0x0A 0x0B 0x0C 0x0D 0x0E 0x0F";
                    UartSerial.SendCommand(Utility.Utility.FormatCommand(command, Constant.Command.Read));
                    var response = UartSerial.GetResponse(Constant.Timeout, Constant.Command.Read, false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (string.IsNullOrEmpty(response))
                        {
                            Utility.Utility.StatusUpdate((MainViewModel)this.DataContext, "Read Failed: Timeout", false);
                        }
                        else
                        {
                            var responses = Utility.Utility.ParseResponse(response, Constant.Command.Read);
                            dgregisters.ItemsSource = responses;
                            // Success needs a non-empty list with no failed entry. For example,
                            // the reply "read 1 0x01=0x15:1 0x03=0x02:0" fills the grid with both
                            // rows but reports failure, because 0x03 has status 0.
                            if (responses != null && responses.Where(x => x.Status == false).Count() == 0 && responses.Count > 0)
                            {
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
                    ExceptionHandler.WriteLog(string.Format(" Event Btnread_Click() In Debug_Read: {0} @ {1}", ex.StackTrace, DateTime.Now));
                }
                // The catch does not rethrow, so this line is reached after success, timeout and
                // logged exceptions alike, and the loader is hidden however the read ended.
                viewmodel.LoaderVisibility = Visibility.Hidden;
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
            if (MainWindow.IsCardConnected)
            {
                btnread.IsEnabled = true;
                // Raising Click fills the grid as soon as the control loads, without the user
                // pressing the button.
                btnread.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            else
            {
                // With no card the button stays disabled, so no read starts until the control
                // loads again with a card connected.
                btnread.IsEnabled = false;
            }
        }
    }
}
