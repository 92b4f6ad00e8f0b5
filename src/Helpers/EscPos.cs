/*
 * Builds an ESC/POS command stream for a receipt printer as one string. Each method appends
 * command bytes or text to a shared StringBuilder, and ToString returns everything appended so
 * far. The constructor runs Init, so every stream starts with ESC @, and calling Init again
 * discards whatever was built. Formatting calls affect only the text appended after them, so the
 * printer sees commands in call order.
 */
using System;
using System.Text;
using EvnoTor.Routes.Mobile.Extensions;

namespace EvnoTor.Routes.Mobile.Helpers
{
    public class EscPos
    {
        /// <summary>
        /// Holds the whole command stream: every public method appends to it, and only Init clears
        /// it.
        /// </summary>
        private StringBuilder _stringBuilder;

        public EscPos()
        {
            _stringBuilder = new StringBuilder();
            Init();
        }

        public override string ToString()
        {
            return _stringBuilder.ToString();
        }

        public void Init()
        {
            // Clearing first makes Init a full restart, dropping earlier text and formatting and
            // leaving only ESC @.
            _stringBuilder.Clear();
            _stringBuilder.Append((char)27);
            _stringBuilder.Append("@");
        }

        public void ResetToDefault()
        {
            // Emits four off or zero commands without clearing the buffer, and leaves font and
            // line spacing as they are.
            SetInverse(false);
            SetBold(false);
            SetUnderline(0);
            SetJustification(0);
        }

        public void PrintString(string str)
        {
            // Diacritics are stripped before the text is appended, and a line feed then ends it,
            // so each call prints one line.
            _stringBuilder.Append(str.RemoveDiacritics());
            _stringBuilder.Append((char)10);
        }

        public void Feed(int feed)
        {
            // Appends one line feed per count, so zero or a negative value appends nothing.
            for (int v = 0; v < feed; v++)
            {
                _stringBuilder.Append((char)10);
            }
        }

        public void SetBold(bool boolean)
        {
            _stringBuilder.Append((char)27);
            _stringBuilder.Append("E");
            // Append(int) writes the flag as a digit character, so true adds '1' rather than the
            // byte 1. SetInverse, SetUnderline, SetFont and SetJustification write their values
            // the same way.
            _stringBuilder.Append(boolean ? 1 : 0);
        }

        public void SetInverse(bool boolean)
        {
            _stringBuilder.Append((char)29);
            _stringBuilder.Append("B");
            _stringBuilder.Append(boolean ? 1 : 0);
        }

        public void SetUnderline(int val)
        {
            _stringBuilder.Append((char)27);
            _stringBuilder.Append("-");
            _stringBuilder.Append(val);
        }

        public void SetFont(int val)
        {
            _stringBuilder.Append((char)27);
            _stringBuilder.Append("M");
            _stringBuilder.Append(val);
        }

        public void SetJustification(int val)
        {
            _stringBuilder.Append((char)27);
            _stringBuilder.Append("a");
            _stringBuilder.Append(val);
        }

        public void PrintQR(String str, int errCorrect, int moduleSize)
        {
            // The store command's length counts the data plus the three bytes 49, 80 and 48 before
            // it, split into a low and a high byte. For a 300-character string, len is 303, so pL
            // is 47 and pH is 1.
            int len = str.Length + 3;
            int pL = len % 256;
            int pH = len / 256;

            // Store QR in the symbol storage area
            _stringBuilder.Append(Convert.ToChar(29));        // GS
            _stringBuilder.Append(Convert.ToChar(40));        // (
            _stringBuilder.Append(Convert.ToChar(107));       // k
            _stringBuilder.Append(Convert.ToChar(pL));
            _stringBuilder.Append(Convert.ToChar(pH));
            _stringBuilder.Append(Convert.ToChar(49));        // 1
            _stringBuilder.Append(Convert.ToChar(80));        // P
            _stringBuilder.Append(Convert.ToChar(48));        // 0
            _stringBuilder.Append(str);

            // Select the QR code error correction level
            _stringBuilder.Append(Convert.ToChar(29));        // GS
            _stringBuilder.Append(Convert.ToChar(40));        // (
            _stringBuilder.Append(Convert.ToChar(107));       // k
            // The next three commands each have a fixed parameter length of 3 (pL 3, pH 0): the
            // byte 49, a function byte and one value.
            _stringBuilder.Append(Convert.ToChar(3));
            _stringBuilder.Append(Convert.ToChar(0));
            _stringBuilder.Append(Convert.ToChar(49));        // 1
            _stringBuilder.Append(Convert.ToChar(69));        // E
            _stringBuilder.Append(Convert.ToChar(errCorrect));

            // Set the size of the QR code module
            _stringBuilder.Append(Convert.ToChar(29));        // GS
            _stringBuilder.Append(Convert.ToChar(40));        // (
            _stringBuilder.Append(Convert.ToChar(107));       // k
            _stringBuilder.Append(Convert.ToChar(3));
            _stringBuilder.Append(Convert.ToChar(0));
            _stringBuilder.Append(Convert.ToChar(49));        // 1
            _stringBuilder.Append(Convert.ToChar(67));        // C
            _stringBuilder.Append(Convert.ToChar(moduleSize));

            // Print from symbol storage area
            _stringBuilder.Append(Convert.ToChar(29));        // GS
            _stringBuilder.Append(Convert.ToChar(40));        // (
            _stringBuilder.Append(Convert.ToChar(107));       // k
            _stringBuilder.Append(Convert.ToChar(3));
            _stringBuilder.Append(Convert.ToChar(0));
            _stringBuilder.Append(Convert.ToChar(49));        // 1
            _stringBuilder.Append(Convert.ToChar(81));        // Q
            _stringBuilder.Append(Convert.ToChar(48));        // 0
        }

        public void StoreCustomChar(int[] columnArray, int mode)
        {
            _stringBuilder.Append((char)27);                                      // ESC
            _stringBuilder.Append("*");
            _stringBuilder.Append((char)mode);
            // In modes 0 and 1 each value is one column, and in other modes three values make one
            // column, so 72 values in mode 33 give 24 columns. The high count byte after it is
            // always 0.
            _stringBuilder.Append((char)(mode == 0 || mode == 1 ? columnArray.Length : columnArray.Length / 3));
            _stringBuilder.Append((char)0);

            for (int i = 0; i < columnArray.Length; i++)
            {
                _stringBuilder.Append((char)columnArray[i]);
            }
        }

        public void SetLineSpacing(int spacing)
        {
            _stringBuilder.Append((char)27);
            _stringBuilder.Append("3");
            // Unlike the formatting setters, this casts the spacing to a raw character, so 30 is
            // sent as the byte 30.
            _stringBuilder.Append((char)spacing);
        }
    }
}
