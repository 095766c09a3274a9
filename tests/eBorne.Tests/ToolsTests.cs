/*
 * Checks two Outils helpers: DecodeFrom64 turns UTF-16 bytes back into the whole string, empty
 * giving empty, and TriTableau2Dim builds a sorted DataTable from a 2-D array.
 */
using System.Data;
using System.Linq;
using System.Text;
using eBorne.Outils;
using Xunit;

namespace eBorne.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void UnicodeBytesAreDecodedWhole()
        {
            Assert.Equal("Prix", Tools.DecodeFrom64(Encoding.Unicode.GetBytes("Prix")));
            Assert.Equal("", Tools.DecodeFrom64(new byte[0]));
        }

        [Fact]
        public void ATableIsSortedOnTheGivenColumnBelowItsFirstRow()
        {
            DataTable table = Tools.TriTableau2Dim(new[,] { { "code", "nom" }, { "2", "b" }, { "1", "c" }, { "3", "a" } }, "c1");
            // c1 is the second column, so the rows b, c, a sort to a, b, c, and the header row is
            // not among them.
            Assert.Equal(new[] { "a", "b", "c" }, table.Rows.Cast<DataRow>().Select(r => (string)r["c1"]));
        }
    }
}
