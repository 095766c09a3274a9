/*
 * Checks the Extends number helpers under fr-FR, whose decimal separator is a comma: parsing and
 * formatting still use a point, text that is no number gives zero, and ToStr(7, 2) pads to "07".
 */
using System.Globalization;
using System.Threading;
using eBorne.Outils;
using Xunit;

namespace eBorne.Tests
{
    public class ExtendsTests
    {
        [Fact]
        public void NumbersUseAPointWhateverTheCultureAndTextThatIsNoNumberGivesZero()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                Assert.Equal(7.50m, Extends.ToDecimal(" 7.50"));
                Assert.Equal("5.98", Extends.ToStr(5.98m));
                Assert.Equal(0m, Extends.ToDecimal("kg"));
                Assert.Equal(0, "".ToInt());
                Assert.Equal("07", Extends.ToStr(7, 2));
            }
            finally
            {
                // Restores the thread's culture so that later tests are not affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
