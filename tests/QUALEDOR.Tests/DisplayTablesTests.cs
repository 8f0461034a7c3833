/*
 * Checks that each of the four display tables lists a space and then A to D. It also checks that
 * ORing the rows for A, B, C and D in positions one to four, as Display_data does without accents,
 * gives the twelve register values of the start-up frame. An unknown table name reads as an empty
 * list.
 */
using System;
using System.Linq;
using QUALEDOR.Utility;
using Xunit;

namespace QUALEDOR.Tests
{
    public class DisplayTablesTests
    {
        [Fact]
        public void ShippedTables_AbcdGivesStartUpFrame()
        {
            new SQLliteCommands();
            var tables = new[] { SQLliteCommands.Display1List, SQLliteCommands.Display2List, SQLliteCommands.Display3List, SQLliteCommands.Display4List };
            Assert.All(tables, table => Assert.Equal(new[] { " ", "A", "B", "C", "D" }, table.Select(x => x.Character)));

            // The values LCDOnCommand writes before the mirror shows "ABCD".
            string[] startUpFrame = { "0x64", "0x64", "0x00", "0x4D", "0x41", "0x00", "0x67", "0x41", "0x00", "0x90", "0x91", "0x00" };
            // The row index equals the letter's place after the space, so position one takes A at
            // index 1 and position four takes D at index 4.
            var abcd = new[] { tables[0][1], tables[1][2], tables[2][3], tables[3][4] };
            for (int address = 0x04; address <= 0x0F; address++)
            {
                var column = typeof(SQLliteCommands.Display).GetProperty("A_" + Utility.Utility.DecToHex(address));
                int value = abcd.Aggregate(0, (current, row) => current | Convert.ToInt32((string)column.GetValue(row), 16));
                Assert.Equal(startUpFrame[address - 0x04], Utility.Utility.DecToHex(value));
            }

            Assert.Empty(new SQLliteCommands().ReadDisplay("display5"));
        }
    }
}
