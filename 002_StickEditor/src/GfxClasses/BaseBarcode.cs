/*
 * Builds a monochrome bitmap for a barcode from an input string. It handles linear codes, a
 * stacked layout drawn with DatabarExpandedStackedEncoder (type 128) and square DataMatrix layouts
 * (types 129–131). Setting Input runs the subclass hooks CheckValue, CorrectBarcode (for Code39
 * only) and CalculateBarcode, which fills Output, and then derives the size limits. SetWidth and
 * SetHeight clamp requests to those limits, and the GetMin/GetMax methods report them. GetImage
 * keeps the last ScaledBitmap and redraws it only while Changed is set. A redraw draws the text
 * first, then DrawLine, then the bars.
 */
using DatabarExpandedStacked;
using StickEditor.BarcodeClasses;
using StickEditor.Classes;
using StickEditor.Elements;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace StickEditor.GfxClasses
{
    /// <summary>
    /// Subclasses supply validation and encoding through the three abstract hooks. Behaviour that
    /// depends on the code type is chosen here by the numeric barcodeType, not by overriding.
    /// </summary>
    abstract public class BaseBarcode : IGfxBuilder
    {
        #region Properties

        /// <summary>
        /// A null MaxHeight means no upper limit: GetMaxHeight then returns Double.MaxValue and
        /// SetHeight does not clamp.
        /// </summary>
        protected int? MaxHeight = 2040;
        /// <summary>
        /// Used by GetMinimalHeight when Height is still 0 at draw time. For types 129–131 it holds
        /// the computed square side.
        /// </summary>
        protected int? DefaultHeight = 40;
        /// <summary>
        /// For linear types the width limits are in unscaled pixels and are multiplied by
        /// barcodeSize wherever they are applied or reported. For types 128–131 they are final
        /// pixel sizes.
        /// </summary>
        protected int? MinWidth;
        protected int? MaxWidth;
        protected int? MinHeight;
        protected int? DefaultWidth;
        /// <summary>
        /// Starts true so that the first GetImage call draws. Any change to input, size or rotation
        /// sets it again.
        /// </summary>
        protected bool Changed = true;

        protected int PixelSize = 8;
        /// <summary>
        /// Taken from DataMatrixDraw for types 129 and 130 and forced to 0 for type 131.
        /// GetOptimalWidth adds it for type 131 when rotated.
        /// </summary>
        public int SignSize;

        protected string InputString;
        public string Input {
            get {
                return InputString;
            }
            set {
                // Returning early skips the whole recalculation for an unchanged value. A null
                // first value also returns here, leaving Output unset, so GetImage returns null.
                if (value == InputString)
                {
                    return;
                }
                InputString = CheckValue(value);
                Changed = true;
                // Only Code39 stores the corrected form. Other types apply CorrectBarcode later,
                // when they draw the text.
                if (this is Code39)
                {
                    InputString = CorrectBarcode(InputString);
                }
                // Code128B receives the numeric type so that CalculateBarcode can use it. Every
                // other subclass receives 0.
                if (this is Code128B)
                {
                    CalculateBarcode(barcodeType);
                }
                else
                {
                    CalculateBarcode(0);
                }
                // Each Output character is drawn 2 px wide (see DrawBarcode), so the linear width
                // is that span plus the shift, rounded up to a multiple of 8. For example, 95
                // characters with shift 0 give 190/8 = 23.75, which rounds up to 24, giving 192.
                // Ean13 keeps whatever limits it set itself.
                if (!(this is Ean13) && !(barcodeType == 129 || barcodeType == 130 || barcodeType == 131 || barcodeType == 128))
                {
                    MaxWidth = MinWidth = (int)(Math.Ceiling(((Output.Length * 2) + BarcodeRightShift) / 8.0) * 8);
                }
                // The side length is the DataMatrixDraw count times 4 times barcodeSize, for
                // example 10 × 4 × 2 = 80. Width and height are both pinned to it, with minimum,
                // maximum and default equal.
                if (barcodeType == 129 || barcodeType == 130 || barcodeType == 131)
                {
                    int size = DataMatrixDraw.GetWidthFromString(InputString) * 4 * barcodeSize;
                    SignSize = DataMatrixDraw.GetSignSizeFromString(InputString, size);
                    if (barcodeType == 131)
                    {
                        SignSize = 0;
                    }
                    Height = size;
                    MinHeight = Height;
                    MaxHeight = Height;
                    DefaultHeight = Height;

                    Width = size;
                    MinWidth = Width;
                    MaxWidth = Width;
                    DefaultWidth = Width;
                }
                // Runs last because the type 128 layout reads the Input just stored.
                OnBarcodeText();
            }
        }

        #endregion Properties

        #region Fields

        protected FontHelper FontHelper = new FontHelper();

        /// <summary>
        /// One character per 2 px column. DrawBarcode leaves '0' blank and fills any other
        /// character.
        /// </summary>
        public String Output { get; set; }

        /// <summary>
        /// Added both to the bar start x and to the linear width computed by the Input setter.
        /// </summary>
        protected int BarcodeRightShift;

        protected const Font FontType = Font.font_s_12x20;

        protected const Font FontTypeCode128 = Font.font_s_8x19;

        protected const Font FontTypeGs1DataBar = Font.font_s_8x19;

        protected System.Windows.Media.Color PixelColor;

        public int Width { get; set; }

        public int Height { get; set; }

        protected ScaledBitmap ScaledBitmap;

        /// <summary>
        /// Horizontal offset added to the centred text position for linear codes.
        /// </summary>
        protected int TextMoveRight = 0;
        /// <summary>
        /// Scale factor. For linear bars, DrawBarcode only widens the modules when it equals 2; for
        /// the other types it feeds the encoder or the DataMatrix size.
        /// </summary>
        public int barcodeSize;

        public int barcodeType { get; set; }
        public bool Rotated = false;
        /// <summary>
        /// Passed to the stacked encoder. OnBarcodeText switches it from 8 to 12 when the symbol is
        /// rotated and has more than two big rows.
        /// </summary>
        protected int DataBarSegments = 8;

        #endregion Fields

        #region Constructors

        protected BaseBarcode(String value, System.Windows.Media.Color pixelColor, int type, int barSize, bool Rotatedin = false, int height = 0, int width = 0)
        {
            // Rotated, barcodeSize and barcodeType must be set before Input, because the Input
            // setter and OnBarcodeText read them.
            Rotated = Rotatedin;
            barcodeSize = barSize;
            barcodeType = type;
            Input = value;
            PixelColor = pixelColor;
            // These are assigned after Input, so they override any Height or Width that Input
            // computed. Passing 0 defers the choice to GetImage, which falls back to
            // GetMinimalHeight and GetOptimalWidth.
            Height = height;
            Width = width;
        }

        #endregion Constructors

        #region Methods

        abstract protected string CheckValue(string value);

        abstract protected string CorrectBarcode(string input);

        abstract protected void CalculateBarcode(int type);

        /// <summary>
        /// Rotation changes the segment count for type 128, so the layout is recomputed as well as
        /// marked changed.
        /// </summary>
        public void SetRotated(bool newR)
        {
            this.Rotated = newR;
            Changed = true;
            OnBarcodeText();
        }

        /// <summary>
        /// Only type 128 is handled here. The encoder is built with 8 segments and rebuilt with 12
        /// when rotated with more than two big rows. Height may grow to the encoder height but is
        /// never reduced here, MaxHeight is removed, and Width is pinned to the encoder width.
        /// </summary>
        private void OnBarcodeText()
        {
            if (barcodeType == 128)
            {
                var txt = Input;
                DataBarSegments = 8;
                DatabarExpandedStackedEncoder Encoder = new DatabarExpandedStackedEncoder(txt, barcodeSize, DataBarSegments);
                if (Rotated && Encoder.bBigRowCount > 2)
                {
                    DataBarSegments = 12;
                    Encoder = new DatabarExpandedStackedEncoder(txt, barcodeSize, DataBarSegments);
                }
                MinHeight = Encoder.MinHeight;
                if (Height < Encoder.Height)
                {
                    this.Height = Encoder.Height;
                    DefaultHeight = this.Height;
                }
                MaxHeight = null;

                Width = Encoder.Width;

                MinWidth = Width;
                MaxWidth = Width;
                DefaultWidth = Width;
            }
        }

        /// <summary>
        /// Called by GetImage only when Width is 0.
        /// </summary>
        protected virtual int GetOptimalWidth()
        {
            int ret = 0;
            if (barcodeType == 128)
            {
                // Relies on OnBarcodeText having filled DefaultWidth for this type.
                return DefaultWidth.Value;
            }


            if (DefaultWidth != null)
            {
                // The square 2D side already holds barcodeSize.
                ret = barcodeType == 129 || barcodeType == 130 || barcodeType == 131 ? DefaultWidth.Value : DefaultWidth.Value * barcodeSize;
            }
            else
            {
                // Without a default, the width is Output length / 4 rounded up, times 8. For
                // example, 30 characters give ceil(7.5) = 8, so 64 px.
                ret = (int)(Math.Ceiling((Output.Length) / 4.0) * 8);
            }
            if (barcodeType == 131 && Rotated)
            {
                ret += SignSize;
            }
            return ret;
        }

        protected virtual int GetMinimalHeight()
        {
            if (DefaultHeight != null)
            {
                return DefaultHeight.Value;
            }
            // Reached only if a subclass clears DefaultHeight, since it starts at 40.
            return 24;
        }

        /// <summary>
        /// Returns null while Output is empty. Otherwise it redraws into a fresh bitmap only when
        /// Changed is set or nothing has been drawn yet. Changed is cleared only after drawing
        /// succeeds.
        /// </summary>
        public WriteableBitmap GetImage()
        {
            if (string.IsNullOrEmpty(Output))
            {
                return null;
            }
            if (ScaledBitmap == null || Changed)
            {
                if (this.Height == 0)
                {
                    this.Height = GetMinimalHeight();
                }
                
                if (this.Width == 0)
                {
                    this.Width = GetOptimalWidth();
                }
                var scaledBitmap = new ScaledBitmap(this.Width, this.Height, PixelColor);
                this.DrawStrategy(scaledBitmap);
                Changed = false;
                ScaledBitmap = scaledBitmap;
            }
            return ScaledBitmap.WriteableBitmap;
        }

        /// <summary>
        /// DrawBarcodeText returns the top row of the text. The base DrawLine returns its argument,
        /// so fontHeight is 0 and the bars fill rows 0 up to the text. For example, with Height 40
        /// and a 20 px font, the text takes rows 20–39 and the bars rows 0–19. An overriding
        /// DrawLine that returns less makes fontHeight positive, which moves the bars down and ends
        /// them earlier.
        /// </summary>
        private void DrawStrategy(ScaledBitmap image)
        {
            int yDrawPosition = DrawBarcodeText(image);
            int fontHeight = yDrawPosition - DrawLine(image, yDrawPosition);
            yDrawPosition = DrawBarcode(image, yDrawPosition - fontHeight, fontHeight);
            DrawLine(image, yDrawPosition);
        }
        /// <summary>
        /// Draws into a caller-supplied bitmap without touching the cache or Changed.
        /// </summary>
        public int DrawImage(ScaledBitmap image)
        {
            this.DrawStrategy(image);
            return this.Height;
        }

        /// <summary>
        /// DataMatrix and type 128 accept any width and pin all limits to it. Linear types clamp to
        /// the scaled limits. For example, MinWidth 192 with barcodeSize 2 turns a 300 px request
        /// into 384.
        /// </summary>
        public int SetWidth(int width)
        {
            if (barcodeType == 129 || barcodeType == 130 || barcodeType == 131)
            {
                if (Width != width)
                {
                    Changed = true;
                }
                SignSize = DataMatrixDraw.GetSignSizeFromString(Input, width);
                if (barcodeType == 131)
                {
                    SignSize = 0;
                }
                this.Width = width;
                MinWidth = Width;
                MaxWidth = Width;
                DefaultWidth = Width;
                return width;
            }
            if (barcodeType == 128)
            {
                if (Width != width)
                {
                    Changed = true;
                }
                this.Width = width;

                MinWidth = Width;
                MaxWidth = Width;
                DefaultWidth = Width;
                return width;
            }

            // Linear limits are unscaled, so they are compared and applied times barcodeSize, as
            // GetMinWidth and GetMaxWidth report them.
            if (MinWidth != null && (width < MinWidth * barcodeSize))
            {
                width = MinWidth.Value * barcodeSize;
            }

            if (MaxWidth != null && (width > (MaxWidth * barcodeSize)))
            {
                width = MaxWidth.Value * barcodeSize;
            }

            // With MinWidth set, a request of 0 has already been raised to the minimum, so this
            // fallback only applies when there is no minimum.
            if (width <= 0)
                width = Width;

            if (this.Width != width)
            {
                this.Width = width;
                Changed = true;
            }
            return width;
        }

        /// <summary>
        /// Heights are never scaled by barcodeSize. Types 129–131 accept any height and pin the
        /// limits to it; the others clamp to MinHeight and MaxHeight.
        /// </summary>
        public int SetHeight(int height)
        {
            if (barcodeType == 129 || barcodeType == 130 || barcodeType == 131)
            {
                if (Height != height)
                {
                    Changed = true;
                }
                this.Height = height;

                MinHeight = Height;
                MaxHeight = Height;
                DefaultHeight = Height;
                return height;
            }
            if (MinHeight != null && (height < MinHeight))
            {
                height = MinHeight.Value;
            }

            if (MaxHeight != null && (height > MaxHeight))
            {
                height = MaxHeight.Value;
            }

            if (height <= 0)
                height = Height;

            if (this.Height != height)
            {
                this.Height = height;
                Changed = true;
            }

            this.Height = height;
            return height;
        }

        public int GetWidth()
        {
            return this.Width;
        }
        public int GetHeight()
        {
            return this.Height;
        }

        /// <summary>
        /// Goes through the Input setter, so all size and layout recalculation happens here as
        /// well.
        /// </summary>
        public void SetValue(string value)
        {
            this.Input = value;
        }

        /// <summary>
        /// Returns the top row of the text area, which DrawStrategy uses to bound the bars.
        /// DataMatrix types draw no text and return 0.
        /// </summary>
        protected virtual int DrawBarcodeText(ScaledBitmap image)
        {
            if (barcodeType == 129 || barcodeType == 130)
            {
                return 0;
            }
            if (barcodeType == 131)
            {
                return 0;
            }
            if (barcodeType == 128)
            {
                // Control character 29 is stripped and the text lowercased before it is drawn.
                var code = this.CorrectBarcode(this.Input).ToLower().Replace(Convert.ToChar(29).ToString(), "");
                var symbolCharWidth = FontHelper.GetFontWidth(FontTypeGs1DataBar);
                // If the text is wider than the bars, it is regrouped. Width already holds
                // barcodeSize: for example, 8 px glyphs with Width 100 give 12 characters per line.
                var maxdisplayLongth = (int)Math.Ceiling(((decimal)symbolCharWidth * code.Length) / Width);
                var textOnBarcode = Width / symbolCharWidth;

                // Grouping splits the text at each '(' and inserts '|' before any group that does
                // not fit the remaining room. For example, with 12 characters per line,
                // "(01)123(10)ab" leaves 5 after the first group; the 6-character group does not
                // fit, giving "(01)123|(10)ab".
                if (maxdisplayLongth > 1)
                {
                    var symbols = new List<String>();
                    {
                        var symbol = "";
                        for (int i = 0; i < code.Length; i++)
                        {
                            if (code[i] == '(')
                            {
                                if (symbol.Length > 0)
                                {
                                    symbols.Add(symbol);
                                }
                                symbol = "(";
                            }
                            else
                            {
                                symbol += code[i].ToString();
                            }
                        }
                        symbols.Add(symbol);
                    }
                    code = "";
                    var symbolOnLine = textOnBarcode;
                    for (int i = 0; i < symbols.Count; i++)
                    {
                        // The test is strict, so a group that exactly fills the remaining room
                        // still starts a new line. A group longer than a line leaves symbolOnLine
                        // negative, which pushes the next group onto a new line too.
                        if (symbolOnLine - symbols[i].Length > 0)
                        {
                            code += symbols[i];
                            symbolOnLine -= symbols[i].Length;
                        }
                        else
                        {
                            symbolOnLine = textOnBarcode - symbols[i].Length;
                            code = code + "|" + symbols[i];
                        }

                    }
                }
                FontHelper.GetBitmap(code, FontTypeGs1DataBar, image.Width, image, HorizontalAlignment.Stretch);
                return 0;
            }

            // The text sits at the bottom. Types 122, 123 and 126 use the smaller Code128 font for
            // both height and width.
            int fontHeight = FontHelper.GetFontHight(FontType), yDrawPosition = Height - fontHeight, y0 = 0;

            if (barcodeType == 122 || barcodeType == 123 || barcodeType == 126)
            {
                fontHeight = FontHelper.GetFontHight(FontTypeCode128);
            }
            if (barcodeType == 128)
            {
                fontHeight = FontHelper.GetFontHight(FontTypeCode128);
            }

            yDrawPosition = Height - fontHeight;


            y0 = 0;
            // When the font is taller than the image, y0 skips the top glyph rows. For example,
            // Height 15 with a 20 px font draws glyph rows 5–19 at image rows 0–14.
            if (yDrawPosition < 0)
            {
                y0 = -yDrawPosition;
                yDrawPosition = 0;
            }
            int fontWidth = FontHelper.GetFontWidth(FontType);
            if (barcodeType == 122 || barcodeType == 123 || barcodeType == 126)
            {
                fontWidth = FontHelper.GetFontWidth(FontTypeCode128);
            }

            if (barcodeType == 128)
            {
                fontWidth = FontHelper.GetFontWidth(FontTypeCode128);
            }

            string inputString = CorrectBarcode(Input);
            // Centres the whole corrected string horizontally, then adds TextMoveRight.
            int x0 = (Width - fontWidth * inputString.Length) / 2 + TextMoveRight;
            if (barcodeType == 128)
            {
                x0 = 0;
            }
            foreach (var item0 in inputString)
            {
                if (item0 == Convert.ToChar(29))
                {
                    continue;
                }
                byte[] letter;
                if (barcodeType == 122 || barcodeType == 123 || barcodeType == 126)
                {
                    letter = FontHelper.GetLetter(item0, FontTypeCode128, 1, 0);
                }
                else if (barcodeType == 128)
                {
                    letter = FontHelper.GetLetter(item0, FontTypeCode128, 1, 0);
                }
                else
                {
                    letter = FontHelper.GetLetter(item0, FontType, 1, 0);
                }
                for (int x = 0; x < fontWidth; x++)
                {
                    for (int y = yDrawPosition; y < Height; y++)
                    {
                        // Glyph data is row-major, fontWidth bytes per row, and 1 marks ink.
                        if (letter[x + (y - yDrawPosition + y0) * fontWidth] == 1)
                            image.SetPixel(x + x0, y, 255);
                    }
                }
                x0 += fontWidth;
            }

            return yDrawPosition;
        }

        /// <summary>
        /// The base version draws nothing and returns the position unchanged, which makes the font
        /// height seen by DrawStrategy 0.
        /// </summary>
        virtual protected int DrawLine(ScaledBitmap image, int yPosition)
        {
            return yPosition;
        }

        /// <summary>
        /// Renders the symbol, resizes it to Width × Height, and copies each pixel that is fully
        /// opaque with zero green and blue. topPosition and offset are ignored, and the symbol
        /// always starts at the top-left corner.
        /// </summary>
        virtual protected int DrawBarcodeDataMatrix(ScaledBitmap image, int topPosition, int offset)
        {
            DataMatrixDraw dmd = new DataMatrixDraw(Input);
            int width = Width;
            int height = Height;
            using var symbol = dmd.Image;
            using var resized = dmd.ResizeBitmap(symbol, Width, height, 1);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    System.Drawing.Color pxColor = resized.GetPixel(i, j);
                    if (pxColor.A == 255 && pxColor.B == 0 && pxColor.G == 0)
                    {
                        image.SetPixel(i, j, 255);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The height left after subtracting the small rows and the text height is shared evenly
        /// among the big rows, rounding up. For example, Height 100, small rows 10 and text 20
        /// across 2 big rows give 35 px each. Rows are stacked from y = 0 using the running count.
        /// </summary>
        virtual protected int DrawBarcodeDatabarExpandedStacked(ScaledBitmap image, int topPosition, int offset)
        {
            DatabarExpandedStackedEncoder Encoder = new DatabarExpandedStackedEncoder(Input, barcodeSize, DataBarSegments);
            int currBarHeight = Height - Encoder.smallRowSize - Encoder.textHeight;
            currBarHeight = (int)Math.Ceiling((decimal)currBarHeight / Encoder.bBigRowCount);
            int count = 0;
            for (int i = 0; i < Encoder.Symbol.Count; i++)
            {
                int currentRowHeight = (int)Encoder.Symbol[i].RowHeight;
                byte[] data = Encoder.Symbol[i].GetRowData();
                int len = data.Length;
                // Rows whose RowHeight is not 1 take the shared height. Rows of height 1 become
                // barcodeSize + 1 px tall, and so does a big row if the shared height works out to
                // 1.
                if (currentRowHeight != 1)
                {
                    currentRowHeight = currBarHeight;
                }
                if (currentRowHeight == 1)
                {
                    currentRowHeight += barcodeSize;
                }
                for (int j = 0; j < currentRowHeight; j++)
                {
                    for (int x = 0; x < len; x++)
                    {
                        if (data[x] == 1)
                        {
                            image.SetPixel(x, count, 255);
                        }
                    }
                    count++;
                }
            }

            return 0;
        }

        /// <summary>
        /// Dispatches 2D and stacked types to their own drawers. Linear bars are centred: for
        /// example, 95 characters (190 px) in Width 192 start at x = 1 plus BarcodeRightShift. Each
        /// bar is drawn from row offset up to, but not including, topPosition.
        /// </summary>
        virtual protected int DrawBarcode(ScaledBitmap image, int topPosition, int offset)
        {
            if (barcodeType == 129 || barcodeType == 130 || barcodeType == 131)
            {
                return this.DrawBarcodeDataMatrix(image, topPosition, offset);
            }
            if (barcodeType == 128)
            {
                return this.DrawBarcodeDatabarExpandedStacked(image, topPosition, offset);
            }

            if (string.IsNullOrEmpty(Output))
            {
                return offset;
            }
            var test = Output;
            // At size 2 each Output character is doubled, so modules become 4 px wide. Other sizes
            // draw at 2 px.
            if(this.barcodeSize == 2){
                test = "";
                for (int i=0;i< Output.Length; i++)
                {
                    test += Output[i] + "" + Output[i];
                }
            }
            int x0 = (Width - test.Length * 2) / 2 + BarcodeRightShift;
            for (int i = 0; i < test.Length; i++)
            {
                
                if (test[i] == '0')
                {
                    continue;
                }
                for (int j = offset; j < topPosition; j++)
                {
                    image.SetPixel(i * 2 + x0, j, 255);
                    image.SetPixel(i * 2 + 1 + x0, j, 255);
                }
            }
            return offset;
        }

        /// <summary>
        /// Reports pixel limits. Linear limits are scaled by barcodeSize, matching SetWidth. The
        /// result is 0 when there is no minimum.
        /// </summary>
        public double GetMinWidth()
        {
            if (barcodeType == 129 || barcodeType == 130 || barcodeType == 131 || barcodeType == 128)
            {
                if (MinWidth != null)
                {
                    return Convert.ToDouble(MinWidth);
                }
                return 0;
            }
            if (MinWidth != null)
            {
                return Convert.ToDouble(MinWidth * barcodeSize);
            }
            return 0;
        }
        /// <summary>
        /// Returns Double.MaxValue when no maximum is set.
        /// </summary>
        public double GetMaxWidth()
        {
            if (barcodeType == 129 || barcodeType == 130 || barcodeType == 131 || barcodeType == 128)
            {
                if (MaxWidth != null)
                {
                    return Convert.ToDouble(MaxWidth);
                }
                return Double.MaxValue;
            }
            if (MaxWidth != null)
            {
                return Convert.ToDouble(MaxWidth * barcodeSize);
            }
            return Double.MaxValue;
        }
        /// <summary>
        /// Height limits are reported unscaled for every type.
        /// </summary>
        public double GetMinHeight()
        {
            if (MinHeight != null)
            {
                return Convert.ToDouble(MinHeight);
            }
            return 0;
        }
        public double GetMaxHeight()
        {
            if (MaxHeight != null)
            {
                return Convert.ToDouble(MaxHeight);
            }
            return Double.MaxValue;
        }

        /// <summary>
        /// Replaces characters the type does not allow with '0'. Types not listed pass through
        /// unchanged. char.IsNumber accepts any Unicode number character, not only ASCII digits.
        /// DataMatrix types are checked against the Code128B character set.
        /// </summary>
        public static char CharFilter(char c, BarcodeType bt)
        {
            char res = c;
            switch (bt)
            {
                case BarcodeType.Ean13:
                case BarcodeType.Itf14:
                    res = char.IsNumber(c) ? c : '0';
                    break;
                case BarcodeType.Code39:
                    res = Code39.Chars.ContainsKey(c) ? c : '0';
                    break;
                case BarcodeType.Ean128:
                case BarcodeType.Code128:
                case BarcodeType.DataMatrix:
                case BarcodeType.DataMatrixHonestSign:
                    res = Code128B.Chars.Contains(c.ToString()) ? c : '0';
                    break;
                case BarcodeType.I2Of5:
                    res = char.IsNumber(c) ? c : '0';
                    break;
            }
            return res;
        }

        /// <summary>
        /// Filters each character through the char overload, so the result has the same length as
        /// p.
        /// </summary>
        internal static string CharFilter(string p, BarcodeType barcodeType)
        {
            System.Text.StringBuilder sb = new StringBuilder(p.Length);
            foreach (char c in p)
            {
                sb.Append(CharFilter(c, barcodeType));
            }
            return sb.ToString();
        }

        #endregion Methods
    }
}
