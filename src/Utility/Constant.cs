/*
 * Holds the application's shared settings as static members: the serial framing strings used by
 * UartSerial and Utility, the SQLite connection string read by SQLliteCommands, web links, board
 * and EVK selections, and the Command names. Several fields are mutable statics and act as global
 * state. EvkSelected switches both how commands are framed and how replies are split. Command
 * members are sent as their lower-cased names, not as numbers, so renaming one changes the wire
 * protocol.
 */
using System;
using System.Collections.Generic;

namespace QUALEDOR.Utility
{
    public class Constant
    {
        public const string OBSARIA_URL = "https://chipmaker.example";
        /// <summary>
        /// Starts every outgoing command; on the branch without "*$*" separators, replies are also
        /// split on this header followed by the lower-cased board name.
        /// </summary>
        public const string CommandHeader = "*#*";
        /// <summary>
        /// Incoming data is read up to this footer, so each read in DataReceived takes exactly one
        /// frame.
        /// </summary>
        public const string CommandFooter = "^&@";
        public const string Space = " ";
        public const int Timeout = 15;
        /// <summary>
        /// SQLite connection string, opened afresh by each SQLliteCommands.ReadDisplay call.
        /// </summary>
        public static string DbPath = "Data Source = data/PCA8561.db";
        public static string DocumentationURL = "https://www.chipmaker.example/products/peripherals-and-logic/lcd-drivers/lcd-segment-drivers/automotive-18-x-4-lcd-segment-driver:PCA8561?tab=Documentation_Tab";
        public static string BuyParametricsURL = "https://www.chipmaker.example/products/peripherals-and-logic/lcd-drivers/lcd-segment-drivers/automotive-18-x-4-lcd-segment-driver:PCA8561?tab=Buy_Parametric_Tab#/";
        public static string PackageQualityURL = "https://www.chipmaker.example/products/peripherals-and-logic/lcd-drivers/lcd-segment-drivers/automotive-18-x-4-lcd-segment-driver:PCA8561?tab=Package_Quality_Tab";
        public static string DatasheetURL = "https://www.chipmaker.example/docs/en/data-sheet/PCA8561.pdf";
        public static string ProductPageURL = "https://www.chipmaker.example/products/peripherals-and-logic/lcd-drivers/lcd-segment-drivers/automotive-18-x-4-lcd-segment-driver:PCA8561";
        public static string ErrorCard_Message = "Unable to Connect with Daughter Card";
        public static string ForumURL = " https://community.chipmaker.example/search.jspa";
        public static bool IsDisplay_DataLoaded = false;
        public static bool IsAllSegment_DataLoaded = false;
        /// <summary>
        /// UartSerial and Utility match this with Contains, not equality, to pick between the two
        /// framing formats.
        /// </summary>
        public static string EvkSelected = "IMX8MMini";
        public static string BoardDescription = "Automotive 18 × 4 LCD segment driver";
        public static readonly string Version = "V1.0.5";
        public enum Command
        {
            Read,
            Get_Cpld_Config,
            Write,
            Interrupt_Led,
            Select_Addr_Line,
            OE,
            Frequency,
            Reset,
            Get_System_Settings,
            Settings_Details,
            Set_System_Settings
        }

        public enum Boards
        {
            PCA8561AHN,
        }

        public static string BoardSelected = "PCA8561AHN";
        /// <summary>
        /// Computed once, when the type is first used, from month, day and year with no zero
        /// padding, so a run that passes midnight keeps the first day's name.
        /// </summary>
        public static string filename = DateTime.Now.Month.ToString() + "_" +
                                        DateTime.Now.Day.ToString() + "_" +
                                        DateTime.Now.Year.ToString() + ".log";
        public static string EVKSelected = "";

        public static readonly List<string> eVKList = new List<string>()
        {
            "IMXRT1050",
            "LPC55S69",
            "IMX8MMini"
        };

        public static readonly List<string> BoardList = new List<string>()
        {
            "PCA8561AHN",

        };

    }
}
