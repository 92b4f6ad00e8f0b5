/*
 * Checks the exact text EscPos builds: an initialise prefix, bold on and off around a line whose
 * accents are dropped, then a QR code sent as one store command followed by three setting
 * commands.
 */
using EvnoTor.Routes.Mobile.Helpers;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class EscPosTests
    {
        const char Esc = (char)27, Gs = (char)29;

        [Fact]
        public void BoldTextAndQrCodeGiveTheReceiptBytes()
        {
            var escPos = new EscPos();
            escPos.SetBold(true);
            escPos.PrintString("Conceição");
            escPos.SetBold(false);
            escPos.PrintQR("http://s/ab", 50, 8);

            // The two length bytes count "1P0" plus the 11-character address: 14 low, 0 high.
            var qrStore = $"{Gs}(k{(char)14}{(char)0}1P0http://s/ab";
            var qrSettings = $"{Gs}(k{(char)3}{(char)0}1E{(char)50}{Gs}(k{(char)3}{(char)0}1C{(char)8}{Gs}(k{(char)3}{(char)0}1Q0";
            Assert.Equal($"{Esc}@{Esc}E1Conceicao\n{Esc}E0" + qrStore + qrSettings, escPos.ToString());
        }

        [Fact]
        public void QrLengthOver255CarriesIntoTheHighByte()
        {
            var escPos = new EscPos();
            escPos.PrintQR(new string('x', 300), 48, 4);

            // 300 characters plus "1P0" make 303, which is 1 × 256 + 47. The first ten characters
            // span the prefix, the header, both length bytes and "1P0".
            Assert.Equal($"{Esc}@{Gs}(k{(char)47}{(char)1}1P0", escPos.ToString().Substring(0, 10));
        }
    }
}
