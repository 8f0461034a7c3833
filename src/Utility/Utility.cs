/*
 * Provides helpers for the view model and the serial link. FormatCommand builds a framed command.
 * When a reply arrives, ParseResponse or ParseResponseForSetting strip the framing, and
 * FormatResponse splits the remaining "address=value:status" items into ResponseFormat objects.
 * Both framing steps branch on EvkSelected the same way UartSerial does. The hex and binary
 * converters translate values between text forms, and the status helpers set the image and label
 * on MainViewModel.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using QUALEDOR.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace QUALEDOR.Utility
{
    public class Utility
    {
        public static void StatusUpdate(MainViewModel mainViewModel, string message, bool status)
        {
            if (status)
            {
                mainViewModel.ImgStatus = "/Images/check.png";
            }
            else
            {
                mainViewModel.ImgStatus = "/Images/error.png";
            }
            mainViewModel.LblStatus = message;
        }

        public static void ClearStatus(MainViewModel mainViewModel)
        {
            mainViewModel.ImgStatus = string.Empty;
            mainViewModel.LblStatus = string.Empty;
        }

        /// <summary>
        /// Walks the visual tree depth first and lazily, yielding each match before its
        /// descendants; a null root yields nothing, and non-matching elements are still searched.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Splits on single spaces; "04=1F:1" gives Address "04", Value "1F", Status true, and any
        /// status other than "1" gives false. An item missing "=" or ":", including the empty item
        /// a double space makes, throws; the error is logged, parsing stops and the items read
        /// before it are returned.
        /// </summary>
        public static List<ResponseFormat> FormatResponse(string input)
        {
            List<ResponseFormat> respformatlist = new List<ResponseFormat>();
            try
            {
                string[] items = input.Split(' ');
                foreach (string str in items)
                {
                    ResponseFormat respFormat = new ResponseFormat()
                    {
                        Address = str.Split('=')[0],
                        Value = str.Split('=')[1].Split(':')[0],
                        Status = str.Split('=')[1].Split(':')[1] == "1"
                    };
                    respformatlist.Add(respFormat);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method FormatResponse() In Utility: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }
            return respformatlist;
        }

        public static string HextoBinary(string hexstring)
        {
            // "1F" gives 31, then "11111", padded to "00011111"; longer values keep all their
            // bits, and invalid hex throws to the caller.
            return Convert.ToString(Convert.ToInt64(hexstring, 16), 2).PadLeft(8, '0');
        }

        public static int BinToDec(string strBinary)
        {
            try
            {
                // Returns 0 on bad input, so "0" and an unparseable string look alike.
                return Convert.ToInt32(strBinary, 2);
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method BinToDec() In SingleBitRegisterBoard: {0} @ {1}", ex.StackTrace, DateTime.Now));
                return 0;
            }
        }

        public static string BinToHex(string strBinary)
        {
            try
            {
                // For example "00011111" becomes "0x1F".
                return string.Format("0x{0:X2}", Convert.ToInt32(strBinary, 2));
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method BinToHex() In SingleBitRegisterBoard: {0} @ {1}", ex.StackTrace, DateTime.Now));
                return null;
            }
        }

        public static string DecToHex(int value)
        {
            // X2 sets at least two digits, so 5 gives "0x05" and 300 gives "0x12C".
            return string.Format("0x{0:X2}", value);
        }

        /// <summary>
        /// Joins header, lower-cased board name, space, lower-cased command name, then a space and
        /// the argument if given, then the footer, plus a newline on the branch UartSerial splits
        /// on "*$*". Read with "04" gives "*#*&lt;board&gt; read 04^&amp;@".
        /// </summary>
        public static string FormatCommand(string command, Constant.Command type)
        {
            try
            {
                if (string.IsNullOrEmpty(command))
                {
                    if (Constant.EvkSelected.Contains("IMX8MMini"))
                        return Constant.CommandHeader + Constant.BoardSelected.ToLower() + Constant.Space + type.ToString().ToLower() + Constant.CommandFooter + "\n";
                    else
                        return Constant.CommandHeader + Constant.BoardSelected.ToLower() + Constant.Space + type.ToString().ToLower() + Constant.CommandFooter;

                }
                else
                {
                    if (Constant.EvkSelected.Contains("IMX8MMini"))
                        return Constant.CommandHeader + Constant.BoardSelected.ToLower() + Constant.Space + type.ToString().ToLower() + Constant.Space + command + Constant.CommandFooter + "\n";
                    else
                        return Constant.CommandHeader + Constant.BoardSelected.ToLower() + Constant.Space + type.ToString().ToLower() + Constant.Space + command + Constant.CommandFooter;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method BinToHex() In Utility: {0} @ {1}", ex.StackTrace, DateTime.Now));
                return null;
            }

        }

        /// <summary>
        /// Removes every occurrence of the separator or header, the footer, the board name and the
        /// command name, then trims. A leading '1' sends the rest to FormatResponse, and any other
        /// first character gives an empty list. An empty token throws on token[0] and returns null,
        /// so callers see three outcomes.
        /// </summary>
        public static List<ResponseFormat> ParseResponse(string input, Constant.Command type)
        {
            try
            {
                string token = string.Empty;
                if (Constant.EvkSelected.Contains("IMX8MMini"))
                {
                     token = input.Replace("*$*", "");
                }
                else
                {
                     token = input.Replace(Constant.CommandHeader, "");
                }
                token = token.Replace(Constant.CommandFooter, "");
                token = token.Replace(Constant.BoardSelected.ToLower(), "");
                token = token.Replace(type.ToString().ToLower(), "");
                token = token.Trim();

                if (token[0] == '1')
                {
                    return FormatResponse(token.Remove(0, 1).Trim());
                }
                return new List<ResponseFormat>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method ParseResponse() In Utility: {0} @ {1}", ex.StackTrace, DateTime.Now));
                return null;
            }
        }

        /// <summary>
        /// Same stripping as ParseResponse but with no status check or error handling; a null input
        /// throws to the caller.
        /// </summary>
        public static string ParseResponseForSetting(string input, Constant.Command type)
        {
            string token = string.Empty;
            if (Constant.EvkSelected.Contains("IMX8MMini"))
            {
                 token = input.Replace("*$*", "");
            }
            else
            {
                token = input.Replace(Constant.CommandHeader, "");

            }
            token = token.Replace(Constant.CommandFooter, "");
            token = token.Replace(Constant.BoardSelected.ToLower(), "");
            token = token.Replace(type.ToString().ToLower(), "");
            token = token.Trim();
            return token;
        }
    }
}
