/*
 * Loads four display tables from the SQLite database into memory. The constructor reads tables
 * display1 to display4 through ReadDisplay and stores them in static lists. Every instance
 * therefore shares the same four lists, and each new instance re-reads and replaces them. Each row
 * becomes a Display holding Character, Id and twelve text columns, A_0x04 to A_0x0F.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace QUALEDOR.Utility
{
    public class SQLliteCommands
    {
        /// <summary>
        /// One table row; each A_ column keeps the cell as ToString renders it, so a NULL text cell
        /// becomes an empty string.
        /// </summary>
        public class Display
        {
            public string Character { get; set; }
            public string A_0x04 { get; set; }
            public string A_0x05 { get; set; }
            public string A_0x06 { get; set; }
            public int Id { get; set; }
            public string A_0x07 { get; set; }
            public string A_0x08 { get; set; }
            public string A_0x09 { get; set; }
            public string A_0x0A { get; set; }
            public string A_0x0B { get; set; }
            public string A_0x0C { get; set; }
            public string A_0x0D { get; set; }
            public string A_0x0E { get; set; }
            public string A_0x0F { get; set; }
        }

        /// <summary>
        /// Static, so shared across instances and null until the first SQLliteCommands is
        /// constructed.
        /// </summary>
        public static List<Display> Display1List { get; set; }
        public static List<Display> Display2List { get; set; }
        public static List<Display> Display3List { get; set; }
        public static List<Display> Display4List { get; set; }

        /// <summary>
        /// Returns the named table's rows in reader order; on any failure it logs the stack trace
        /// and returns the rows read so far, possibly none, but never null.
        /// </summary>
        public List<Display> ReadDisplay(string tablename)
        {
            List<Display> DisplayList = new List<Display>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(Constant.DbPath))
                {
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        connection.Open();
                        // The name is wrapped in double quotes, with embedded quotes doubled, so
                        // SQLite reads it as one identifier rather than as SQL text.
                        command.CommandText = "select * from \"" + tablename.Replace("\"", "\"\"") + "\"";
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Columns are read by name, so their order in the table does not
                                // matter; a missing column, or a NULL or non-numeric Id, throws
                                // and ends the read at this row.
                                Display _display = new Display
                                {
                                    Character = reader["Character"].ToString(),
                                    A_0x04 = reader["A_0x04"].ToString(),
                                    A_0x05 = reader["A_0x05"].ToString(),
                                    A_0x06 = reader["A_0x06"].ToString(),
                                    A_0x07 = reader["A_0x07"].ToString(),
                                    Id = Convert.ToInt32(reader["Id"]),
                                    A_0x08 = reader["A_0x08"].ToString(),
                                    A_0x09 = reader["A_0x09"].ToString(),
                                    A_0x0A = reader["A_0x0A"].ToString(),
                                    A_0x0B = reader["A_0x0B"].ToString(),
                                    A_0x0C = reader["A_0x0C"].ToString(),
                                    A_0x0D = reader["A_0x0D"].ToString(),
                                    A_0x0E = reader["A_0x0E"].ToString(),
                                    A_0x0F = reader["A_0x0F"].ToString()
                                };
                                DisplayList.Add(_display);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method ReadRegisters() In SqlLiteCommands: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }
            return DisplayList;
        }

        public SQLliteCommands()
        {
            try
            {
                // Tables are read in this order; a table that fails still yields a list, empty or
                // partial, and the tables after it are still read.
                Display1List = ReadDisplay("display1");
                Display2List = ReadDisplay("display2");
                Display3List = ReadDisplay("display3");
                Display4List = ReadDisplay("display4");
            }
            catch(Exception ex)
            {
                ExceptionHandler.WriteLog(string.Format(" Method SQLliteCommands() In SqlLiteCommands: {0} @ {1}", ex.StackTrace, DateTime.Now));
            }
        }
    }
}
