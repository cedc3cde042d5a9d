using StickEditor.GfxClasses;
using Xunit;

namespace Tests
{
    public class BarcodeTests
    {
        private const string Gs = "\u001d";

        [Fact]
        public void DataMatrixSideGrowsWithTheData()
        {
            // Digits go two to a codeword: 5 digits make 3 codewords, all that 10x10 holds; 7 make 4.
            Assert.Equal(10, DataMatrixDraw.GetWidthFromString("12345"));
            Assert.Equal(12, DataMatrixDraw.GetWidthFromString("1234567"));
        }

        [Fact]
        public void DataMatrixBeyondTheLargestSymbolHasNoWidth()
        {
            // 144x144 holds 1558 codewords, 3116 digits; CodeLike128Edit rejects a width of 0.
            Assert.Equal(144, DataMatrixDraw.GetWidthFromString(new string('1', 3116)));
            Assert.Equal(0, DataMatrixDraw.GetWidthFromString(new string('1', 3118)));
            Assert.Equal(0, DataMatrixDraw.GetWidthFromString(""));
        }

        [Fact]
        public void Gs1DataMatrixTakesTheLeadingGsAsItsOneFnc1()
        {
            // FNC1 and 4 digit pairs are 5 codewords, what 12x12 holds; a second FNC1 would need 14x14.
            Assert.Equal(12, DataMatrixDraw.GetWidthFromString(Gs + "01234567"));
        }

        [Fact]
        public void SignTakesAsManyTextLinesAsTheDataNeeds()
        {
            // 40 px hold five 8-px characters a line; the 12 characters (GS is not written) need
            // three lines of 19 px.
            Assert.Equal(57, DataMatrixDraw.GetSignSizeFromString(Gs + "0123456789" + Gs + "01", 40));
            Assert.Equal(0, DataMatrixDraw.GetSignSizeFromString("", 40));
        }
    }
}
