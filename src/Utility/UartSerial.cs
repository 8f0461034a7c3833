/*
 * Keeps one static serial link to the card and sorts what it sends back. PortProperties opens the
 * port and hooks the receive handler. SendCommand clears the last reply and writes a command
 * string. The handler reads footer-terminated frames on the port's event thread and stores each in
 * one of three static slots: interrupt, reset or general reply. GetResponse(timeout, command)
 * polls the general slot, and the parameterless GetResponse takes a pending interrupt. The
 * EvkSelected test picks one of two reply formats throughout.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace QUALEDOR.Utility
{
    public class UartSerial
    {
        /// <summary>
        /// Until PortProperties sets this, SendCommand fails and only logs.
        /// </summary>
        public static SerialPort _serialPort;
        public static SerialPort ports;
        /// <summary>
        /// Written by the receive handler on another thread, cleared by SendCommand and polled by
        /// GetResponse(timeout, command).
        /// </summary>
        private static string response = string.Empty;
        /// <summary>
        /// Kept apart so an interrupt frame is never taken as a command's reply.
        /// </summary>
        private static string interruptresponse = string.Empty;
        public static string resetresponse = string.Empty;

        /// <summary>
        /// Replaces any port with a new 115200 baud, 8 data bits, no parity, one stop bit link; the
        /// three slots are cleared only if an older port was open. Returns false after logging when
        /// the port cannot be created or opened, for example a wrong name or a port in use.
        /// </summary>
        public static bool PortProperties(string Comport)
        {
            try
            {
                if (_serialPort != null && _serialPort.IsOpen)
                {
                    _serialPort.Close();
                    response = string.Empty;
                    interruptresponse = string.Empty;
                    resetresponse = string.Empty;
                }
                _serialPort = new SerialPort(Comport, 115200, Parity.None, 8, StopBits.One)
                {
                    Handshake = Handshake.None,
                    ReadTimeout = 5000,
                    WriteTimeout = 5000
                };
                _serialPort.DataReceived += _serialPort_DataReceived;
                _serialPort.Open();
                // Dropping bytes the driver already holds keeps stale output from being read as a
                // reply.
                _serialPort.DiscardOutBuffer();
                _serialPort.DiscardInBuffer();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method PortProperties() In UartSerial: {0} @ {1}", ex.StackTrace, DateTime.Now));
                return false;
            }
        }

        /// <summary>
        /// Polls the slot up to timeout times and returns the first piece naming the lower-cased
        /// command, or an empty string. An empty pass sleeps about 300 ms, so a timeout of 15 waits
        /// about 4.5 s; a reply that does not match also keeps the loop waiting.
        /// </summary>
        public static string GetResponse(int timeout, Constant.Command command, bool IsBackground = false)
        {
            try
            {
                for (int i = 0; i < timeout; i++)
                {
                    Thread.Sleep(100);
                    string getString = response;
                    if (getString != "")
                    {
                        if (Constant.EvkSelected.Contains("IMX8MMini"))
                        {
                            // getString was captured before this sleep, so the split below uses
                            // that earlier snapshot.
                            Thread.Sleep(200);
                            var arrayResp = getString.Split(new string[] { "*$*" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var arr in arrayResp)
                            {
                                // A match is a substring test, e.g. Get_Cpld_Config looks for
                                // "get_cpld_config"; for Settings_Details, any piece of exactly 11
                                // characters after trimming is also accepted.
                                if (arr.Contains(command.ToString().ToLower()))
                                {
                                    return arr;
                                }
                                else if (command == Constant.Command.Settings_Details && arr.Trim().Length == 11 && !string.IsNullOrEmpty(arr))
                                {
                                    return arr;
                                }
                            }
                        }
                        else
                        {
                            // Each piece starts after the header and lower-cased board name.
                            var array = getString.Split(new string[] { Constant.CommandHeader + Constant.BoardSelected.ToLower() }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var arr in array)
                            {
                                // For Settings_Details, the first piece that does not name the
                                // command returns the whole unsplit buffer, unless that buffer
                                // contains interrupt_led.
                                if (arr.Contains(command.ToString().ToLower()))
                                {
                                    return arr;
                                }
                                else if (command == Constant.Command.Settings_Details
                                     && !getString.Contains(Constant.Command.Interrupt_Led.ToString().ToLower()))
                                {
                                    return getString;
                                }
                            }
                        }
                    }
                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method GetResponse() In UartSerial: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads one frame, logs it and stores it by content: interrupt_led first, then reset, else
        /// the general slot. ReadTo consumes the footer and returns the text before it; if the
        /// footer does not arrive within the 5 s ReadTimeout, it throws and the error is only
        /// logged.
        /// </summary>
        private static void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (Constant.EvkSelected.Contains("IMX8MMini"))
                {
                    string frame = _serialPort.ReadTo(Constant.CommandFooter);
                    ExceptionHandler.WriteLog("SERIAL PORT: " + frame + " DateTime:" + DateTime.Now.ToString());
                    // Frames without the "*$*" separator are dropped on this branch.
                    if (frame.Contains("*$*"))
                    {
                        if (frame.Contains(Constant.Command.Interrupt_Led.ToString().ToLower()))
                        {
                            interruptresponse = frame;
                        }
                        else if (frame.Contains(Constant.Command.Reset.ToString().ToLower()))
                        {
                            resetresponse = frame;
                        }
                        else
                        {
                            response = frame;
                        }
                    }
                }
                else
                {
                    string frame = _serialPort.ReadTo(Constant.CommandFooter);
                    ExceptionHandler.WriteLog("SERIAL PORT: " + frame + " DateTime:" + DateTime.Now.ToString());
                    // A frame containing "failure" in any case marks the card disconnected and
                    // clears the general and interrupt slots, but not the reset slot.
                    if (!frame.ToLower().Contains("failure"))
                    {
                        if (frame.Contains(Constant.Command.Interrupt_Led.ToString().ToLower()))
                        {
                            interruptresponse = frame;
                        }
                        else if (frame.Contains(Constant.Command.Reset.ToString().ToLower()))
                        {
                            resetresponse = frame;
                        }
                        else
                        {
                            response = frame;
                        }
                    }
                    else
                    {
                        MainWindow.IsCardConnected = false;
                        response = string.Empty;
                        interruptresponse = string.Empty;
                    }
                }
                // One event can stand for several frames that arrived together; each is read.
                if (_serialPort.BytesToRead > 0)
                    _serialPort_DataReceived(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method _serialPort_DataReceived() In UartSerial: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }
        }

        /// <summary>
        /// Clears all three slots after closing; any exception, such as a port never set, is
        /// ignored.
        /// </summary>
        public static void CloseSerial()
        {
            try
            {
                _serialPort.Close();
                response = string.Empty;
                interruptresponse = string.Empty;
                resetresponse = string.Empty;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Finds the piece naming interrupt_led, clears the slot and returns what
        /// ParseResponseForSetting leaves; returns an empty string when nothing is pending.
        /// </summary>
        public static string GetResponse()
        {
            try
            {
                string getString = interruptresponse;
                if (getString != "")
                {
                    ExceptionHandler.WriteLog("Interrupt Response In: " + getString);
                    if (Constant.EvkSelected.Contains("IMX8MMini"))
                    {
                        var array = getString.Split(new string[] { "*$*" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var arr in array)
                        {
                            if (arr.Contains(Constant.Command.Interrupt_Led.ToString().ToLower()))
                            {
                                ExceptionHandler.WriteLog("Interrupt Response: " + arr);
                                // Clears the slot only if it still holds the string read above, so
                                // an interrupt arriving meanwhile stays pending for the next call.
                                Interlocked.CompareExchange(ref interruptresponse, string.Empty, getString);
                                return Utility.ParseResponseForSetting(arr, Constant.Command.Interrupt_Led);
                            }
                        }
                    }
                    else
                    {
                        var array = getString.Split(new string[] { Constant.CommandHeader + Constant.BoardSelected.ToLower() }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var arr in array)
                        {
                            if (arr.Contains(Constant.Command.Interrupt_Led.ToString().ToLower()))
                            {
                                ExceptionHandler.WriteLog("Interrupt Response: " + arr);
                                Interlocked.CompareExchange(ref interruptresponse, string.Empty, getString);
                                return Utility.ParseResponseForSetting(arr, Constant.Command.Interrupt_Led);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method GetResponse() In UartSerial: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds no framing, so callers pass a string already built, such as one from
        /// Utility.FormatCommand; a closed port is reopened first.
        /// </summary>
        public static void SendCommand(string command)
        {
            try
            {
                // A reply left from an earlier command must not answer this one.
                response = string.Empty;
                if (!_serialPort.IsOpen)
                    _serialPort.Open();
                _serialPort.Write(command);
                Thread.Sleep(200);
                ExceptionHandler.WriteLog("Command: " + command + " Date: " + DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method SendCommand() In UartSerial: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }
        }


    }
}
