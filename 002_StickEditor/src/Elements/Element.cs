/*
 * Base for every label field: a WPF ContentControl that shows an IGfxBuilder's picture inside a
 * flipped, clipped grid with a selection border, and keeps builder and on-screen size in step.
 * Subclasses set ElementProducer and GfxBuilder, then call CreateElement. CreateElement sizes the
 * field from the builder's image and starts listening to Left, Top, Width and Height. After that,
 * size changes are written back to the builder in its own unrotated axes and the brush is redrawn.
 * Rotated and BarcodeSize are dependency properties whose callbacks swap or rescale Width and
 * Height, and X, Y and CheckOutside count position in steps of 8.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using StickEditor.Classes;
using StickEditor.GfxClasses;
using Application = System.Windows.Application;
using Canvas = System.Windows.Controls.Canvas;
using Color = System.Windows.Media.Color;
using Panel = System.Windows.Controls.Panel;
using Rectangle = System.Windows.Shapes.Rectangle;

// ReSharper disable InconsistentNaming

namespace StickEditor.Elements
{
    /// <summary>
    /// Абстрактный класс представляющий все элементы
    /// </summary>
    public abstract class Element : ContentControl
    {
        /// <summary>
        /// Drawn from App.GetUniqueId once per instance, when the field is constructed.
        /// </summary>
        public readonly int Id = App.GetUniqueId();
        /// <summary>
        /// Класс порождающий элемент. Условно этекетка(ценник).
        /// </summary>
        public ElementProducer ElementProducer { get; protected set; }
        /// <summary>
        /// Класс в котором определен способ отображения элемента
        /// </summary>
        protected IGfxBuilder GfxBuilder;
        /// <summary>
        /// "Рисунок элемента"
        /// </summary>
        internal Rectangle _gfxContent;

        /// <summary>
        /// Рамка выделения элемента
        /// </summary>
        private Border _borderFill;
        /// <summary>
        /// Выравнивание
        /// </summary>
        protected HorizontalAlignment _horizontalAlignment;
        /// <summary>
        /// Происходит ли в данный момент поворот картинки  чтобы пересоздавать размер изображения
        /// </summary>
        private bool rotateInProgress; 


        /// <summary>
        /// The builder measures its picture unrotated, so on a turned field the on-screen width is
        /// the builder's height and the other way round; the four getters here all apply that swap.
        /// </summary>
        public double GetMinWidth()
        {
            return Rotated ? GfxBuilder.GetMinHeight() : GfxBuilder.GetMinWidth();
        }

        public double GetMaxWidth()
        {
            return Rotated ? GfxBuilder.GetMaxHeight() : GfxBuilder.GetMaxWidth();
        }

        public double GetMinHeight()
        {
            return Rotated ? GfxBuilder.GetMinWidth() : GfxBuilder.GetMinHeight();
        }

        public double GetMaxHeight()
        {            
            return Rotated ? GfxBuilder.GetMaxWidth() : GfxBuilder.GetMaxHeight();
        }

        /// <summary>
        /// Вращение элемента
        /// </summary>
        public static readonly DependencyProperty RotatedProperty = DependencyProperty.Register("Rotated", typeof(Boolean), 
            typeof(Element), new PropertyMetadata(OnRotatedChanged));

        /// <summary>
        /// Вызывается при изменения состояния поворота элемента
        /// </summary>
        /// <param name="d">Объект , где срабатывает событие</param>
        /// <param name="e">Параметры</param>
        private static void OnRotatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Element)d).Rotate((Boolean)e.NewValue);
        }

        /// <summary>
        /// Setting BarcodeSize calls OnBarcodeSize, which resizes the element; the value 2 doubles
        /// it and any other value halves it, while a DataBar field takes its symbol's size.
        /// </summary>
        public static readonly DependencyProperty BarcodeSizeProperty =
            DependencyProperty.Register("BarcodeSizeProperty", typeof (int),
                typeof (Element), new PropertyMetadata(OnBarcodeSizeChanged));

        /// <summary>
        /// WPF raises this only when the value really changes, so setting BarcodeSize to its
        /// current value does nothing.
        /// </summary>
        private static void OnBarcodeSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Element)d).OnBarcodeSize((int)e.NewValue);
        }

        /// <summary>
        /// Fields whose builder is not a BaseBarcode, including a builder still null during
        /// construction, are left untouched.
        /// </summary>
        protected virtual void OnBarcodeSize(int value)
        {
            if (!(GfxBuilder is BaseBarcode))
                return;
            // ReSharper disable once PossibleNullReferenceException
            if (GfxBuilder == null)
                return;

            if (((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.DataMatrix
                || ((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.QR_CODE
                || ((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.MaxiCode)
            {
                // 2D codes become a square. The side is the scaled current Height when rotated and
                // the scaled current Width when not: unrotated Width 40 gives 80 by 80 for value
                // 2, or 20 by 20 for any other value.
                var dX = value == 2 ? Height * 2 : Height / 2;
                var dY = value == 2 ? Width * 2 : Width / 2;

                if (Rotated)
                {
                    var delta = DataMatrixDraw.GetSignSizeFromString(((BaseBarcode)GfxBuilder).Input, (int) dX);
                    if (((BaseBarcode) GfxBuilder).barcodeType != StickEditor.ValueCode.MaxiCode)
                    {
                        delta = 0;
                    }
                    delta = 0;
                        
                    
                    Width = dX + delta;
                    Height = dX;
                }
                else
                {
                    var delta = DataMatrixDraw.GetSignSizeFromString(((BaseBarcode)GfxBuilder).Input, (int) dY);
                    if (((BaseBarcode)GfxBuilder).barcodeType != StickEditor.ValueCode.MaxiCode)
                    {
                        delta = 0;
                    }
                    delta = 0;

                    Height = dY + delta;
                    Width = dY;
                }
            }
            else
            {
                if (((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.MaxiCode)
                {
                    if (Rotated)
                    {
                        var delta = DataMatrixDraw.GetSignSizeFromString(((BaseBarcode)GfxBuilder).Input, (int)(value == 2 ? Height * 2 : Height / 2));
                        delta = 0;
                        Height = value == 2 ? Height * 2 : Height / 2;
                        Width = Height + delta;

                    }
                    else
                    {
                        var delta = DataMatrixDraw.GetSignSizeFromString(((BaseBarcode)GfxBuilder).Input, (int)(value == 2 ? Width * 2 : Width / 2));
                        delta = 0;
                        Height = (value == 2 ? Width * 2 : Width / 2) + delta;
                        Width = value == 2 ? Width * 2 : Width / 2;
                    }
                }
                else if (((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.CODE128)
                {
                    // GS1 DataBar Expanded Stacked is encoded again for the new size, and the
                    // field takes its symbol's width and height, which lie across when rotated.
                    ((BaseBarcode)GfxBuilder).SetRotated(Rotated);
                    var width = ((BaseBarcode)GfxBuilder).GetMinWidth();
                    var height = ((BaseBarcode)GfxBuilder).GetMinHeight();
                    Height = Rotated ? width : height;
                    Width = Rotated ? height : width;
                }
                else
                {
                    // Other linear codes change only the length along the symbol and keep the
                    // cross size: unrotated Width 200 becomes 400 for value 2, or 100 otherwise.
                    // Each size set here goes through MySizeChanded to the builder.
                    if (Rotated)
                        Height = value == 2 ? Height * 2 : Height / 2;
                    else
                        Width = value == 2 ? Width * 2 : Width / 2;
                }
            }
        }

        /// <summary>
        /// Swapping Height and Width takes two sets, and each one fires MySizeChanded. Between them
        /// both sides briefly hold the old width, so the flag keeps that mixed state away from the
        /// builder. No builder update is needed afterwards, because MySizeChanded maps sizes
        /// through Rotated, and the swapped sizes under the new Rotated value give the builder the
        /// same numbers as before. CheckOutside then pulls the turned footprint back onto the
        /// canvas.
        /// </summary>
        protected virtual void Rotate(bool value)
        {
            rotateInProgress = true; 

            // A quarter turn counter-clockwise on screen when rotated (canvas and picture are both
            // flipped); false sets the angle back to 0 rather than
            // turning it the other way.
            var angle = value ? -90 : 0;
            _gfxContent.LayoutTransform = new RotateTransform(angle);           
            var height = Height;
            Height = Width;
            Width = height;

            rotateInProgress = false; 

            CheckOutside();
        }

        /// <summary>
        /// Moves the field back, on the 8-unit grid, until it ends inside its canvas.
        /// </summary>
        internal void CheckOutside()
        {
            if (!(Parent is Canvas canvas))
                return;
            // Example: canvas 400 wide and field 100 wide gives floor(300 / 8) * 8 = 296, so a
            // Left of 350 becomes 296. A field wider than its canvas gets a negative limit and is
            // clamped to 0.
            var maxLeft = Math.Floor((canvas.Width - Width) / 8) * 8;
            var maxTop = Math.Floor((canvas.Height - Height) / 8) * 8;
            Canvas.SetLeft(this, Math.Max(0, Math.Min(Canvas.GetLeft(this), maxLeft)));
            Canvas.SetTop(this, Math.Max(0, Math.Min(Canvas.GetTop(this), maxTop)));
        }

        /// <summary>
        /// Повернут ли элемент
        /// </summary>
        public bool Rotated
        {
            get { return (bool)GetValue(RotatedProperty); }
            set
            {
                // SetValue fires OnRotatedChanged, and so Rotate, before the lines below run. The
                // CODE128 re-measure lives only in this CLR setter, so code that sets
                // RotatedProperty directly skips it.
                SetValue(RotatedProperty, value);

                if (ValueCode == StickEditor.ValueCode.CODE128)
                {
                    if (!(GfxBuilder is BaseBarcode))
                        return;

                    // ReSharper disable once PossibleNullReferenceException
                    if (GfxBuilder == null)
                        return;

                    ((BaseBarcode)GfxBuilder).SetRotated(value);
                    // After SetRotated the builder's current sizes are read back. A rotated field
                    // takes the builder's width as Height and its height as Width; an unrotated
                    // one takes them as they are.
                    var height = GfxBuilder.GetHeight();
                    var width = GfxBuilder.GetWidth();

                    Height = Rotated ? width : height;
                    Width = !Rotated ? width : height;

                    RefreshBrush();
                }
            }
        }

        public int BarcodeSize
        {
            get { return (int)GetValue(BarcodeSizeProperty); }
            set { SetValue(BarcodeSizeProperty, value); }
        }

        /// <summary>
        /// Создать отоброжаемый элемент. Графическое отображение внутри
        /// </summary>
        protected void CreateElement()
        {
            // GfxBuilder must be set before this call, and so must ElementProducer, since
            // SetSizeAsImage reads ValueCode.
            var image = GfxBuilder.GetImage();
            SetSizeAsImage(image); 
            
            _gfxContent = GetImageRectangle(image);

            Content = CreateElementLayout();

            // The listeners are added only after SetSizeAsImage, so the initial sizing is not
            // pushed back into the builder. The sender they receive is this field. Moves also fire
            // the handler, but they change no builder size and so cause no redraw.
            DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, GetType()).AddValueChanged(this, MySizeChanded);
            DependencyPropertyDescriptor.FromProperty(Canvas.TopProperty, GetType()).AddValueChanged(this, MySizeChanded);
            DependencyPropertyDescriptor.FromProperty(HeightProperty, GetType()).AddValueChanged(this, MySizeChanded);
            DependencyPropertyDescriptor.FromProperty(WidthProperty, GetType()).AddValueChanged(this, MySizeChanded);

            SnapsToDevicePixels = true;
        }

        private Grid CreateElementLayout()
        {
            // Hit testing is off, so mouse hits never land on the picture or border. The clip
            // crops the picture to the field. The ScaleTransform(1, -1) flips the whole content
            // upside down.
            var layout = new Grid
            {
                IsHitTestVisible = false,
                ClipToBounds = true,
                LayoutTransform = new ScaleTransform(1, -1),
            };
            // A resource reference, so the background follows later changes to the ItemBackColor
            // resource.
            layout.SetResourceReference(BackgroundProperty, "ItemBackColor");

            var fillBorder = new Border
            {
                BorderThickness = new Thickness(Settings.SelectBorderThickness),
                BorderBrush = new SolidColorBrush(Settings.DeSelectBorderColor)
            };

            // The border is added after the picture so that it is drawn on top of it; Select and
            // Deselect recolor it through _borderFill.
            layout.Children.Add(_gfxContent);
            layout.Children.Add(fillBorder);
            _borderFill = fillBorder;

            return layout;
        }

        /// <summary>
        /// Элемент изменен
        /// </summary>
        private void MySizeChanded(object sender, EventArgs e)
        {
            // Ignores the intermediate sizes that Rotate sets while it swaps Height and Width.
            if (rotateInProgress)
                return; 

            var element = sender as Element;
            if (element == null)
                return;

            // Maps the field into the builder's unrotated axes: an unrotated field 200 wide and 50
            // high gives the builder height 50 and width 200. The int casts truncate, so 50.9
            // becomes 50.
            var width = (int)(Rotated ? element.Width : element.Height);
            var height = (int)(!Rotated ? element.Width : element.Height);

            var imageHeight = GfxBuilder.GetHeight();
            var imageWidth = GfxBuilder.GetWidth(); 

            var hasChanged = false;
            // A builder that reports a negative size (RstImage reports -1) is never resized, so
            // its picture keeps its own size whatever the field's size. The brush is rebuilt only
            // when at least one side changed.
            if (imageHeight >= 0 && imageHeight != width)
            {
                GfxBuilder.SetHeight( width);
                hasChanged = true;
            }

            if (imageWidth >= 0 && imageWidth != height)
            {
                GfxBuilder.SetWidth(height);                
                hasChanged = true;
            }


            if (hasChanged)
                RefreshBrush();
        }

        /// <summary>
        /// Выделяем элемент
        /// </summary>
        public virtual void Select()
        {
            // Z-index 1 lifts the selected field above unselected ones at 0 in the same panel;
            // Deselect drops it back to 0.
            _borderFill.BorderBrush = new SolidColorBrush(Settings.SelectBorderColor);
            Panel.SetZIndex(this, 1);
        }

        /// <summary>
        /// Снять выделения
        /// </summary>
        public void Deselect()
        {
            _borderFill.BorderBrush = new SolidColorBrush(Settings.DeSelectBorderColor);
            Panel.SetZIndex(this, 0);
        }

        /// <summary>
        /// Получить прямоугольник с отображенным  графическим представлением
        /// </summary>
        /// <param name="srcImage">Картинка</param>
        /// <returns>Прямоугольник, в который вписано графическое представление</returns>
        protected static Rectangle GetImageRectangle(ImageSource srcImage)
        {
            // With no stretch and top-left alignment, the picture is painted at its own pixel size
            // from the corner. A larger field leaves the rest blank, and a smaller one crops it
            // through the layout's clip.
            var back = new ImageBrush
            {
                Stretch = Stretch.None,
                Opacity = 1,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                ImageSource = srcImage
            };

            return new Rectangle
            {
                Fill = back,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                SnapsToDevicePixels = true,
                IsHitTestVisible = false
            };
        }

        /// <summary>
        /// Устанавливает размер отображаемого элемента для того, чтобы не было ошибок при вычислении координат элементов
        /// </summary>
        /// <param name="barcodeImage">Графическое представление элемента</param>
        protected void SetSizeAsImage(ImageSource barcodeImage)
        {
            // The 2D codes and CODE128 take the image's exact size. All other types go through
            // Extensions.SnapToGridUp with a step of 8, the same step that X, Y and CheckOutside
            // use.
            if (ValueCode == StickEditor.ValueCode.DataMatrix
                || ValueCode == StickEditor.ValueCode.QR_CODE
                || ValueCode == StickEditor.ValueCode.MaxiCode || ValueCode == StickEditor.ValueCode.CODE128)
            {
                Height = barcodeImage.Height;
                Width = barcodeImage.Width;
            }
            else
            {
                Height = Extensions.SnapToGridUp(barcodeImage.Height, 8);
                Width = Extensions.SnapToGridUp(barcodeImage.Width, 8);
            }
        }

        internal void RefreshBrush()
        {
            // Puts a fresh brush holding whatever GfxBuilder.GetImage now returns, so changes made
            // inside the builder become visible. It acts only when Fill is an ImageBrush, which
            // GetImageRectangle always gives, and it needs CreateElement to have created
            // _gfxContent.
            if (_gfxContent.Fill is ImageBrush)
            {
                lock( this)
                {
                    _gfxContent.BeginInit();

                    var image = new ImageBrush
                    {
                        Stretch = Stretch.None,
                        Opacity = 1,
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ImageSource = GfxBuilder.GetImage()
                    };

                    _gfxContent.Fill = image;
                    _gfxContent.EndInit();
                }
            }
        }

        /// <summary>
        /// Координата Y 
        /// </summary>
        public int Y
        {
            get
            {
                // The cast comes before an integer division: Top 100 gives 12, and Top 7.9 gives 7
                // and then 0. X works the same way on Left.
                return (int)Canvas.GetTop(this) / 8;
            }
        }
        /// <summary>
        /// Координата X
        /// </summary>
        public int X
        {
            get
            {
                return (int)Canvas.GetLeft(this) / 8;
            }
        }
        /// <summary>
        /// Код значение элемента
        /// </summary>
        public int ValueCode
        {
            get
            {
                return ElementProducer.Id;
            }
        }
        /// <summary>
        /// Возвращает данные для подсказки. Специфичная для каждого вида элементов
        /// </summary>
        public string ElementData
        {
            // The first matching interface wins, in the order IFontable, IImageable,
            // IThicknessable, IBarcodable, IRstable, and a field with none gives an empty string.
            // For fonts the number is written out, except that 10 becomes "A": font 3 with text
            // "Hi" gives "3Hi", and font 10 with "12" gives "A12".
            get
            {
                //Задание формата
                if (this is IFontable)
                {
                    var font = ((int)((IFontable)this).GetFont()).ToString();
                    font = font == "10" ? "A" : font;
                    if (this is ITextable)
                    {
                        return font + ((ITextable)this).GetText();
                    }
                    return font;
                }
                if (this is IImageable)
                {
                    return ((IImageable)this).GetImageId().ToString();
                }
                if (this is IThicknessable)
                {
                    return ((IThicknessable)this).GetThicknes().ToString();
                }
                if (this is IBarcodable)
                {
                    return ((IBarcodable)this).GetBarRule();
                }
                if( this is IRstable)
                {
                    return ((IRstable)this).GetImageId().ToString(); 
                }
                return "";
            }
        }
        /// <summary>
        /// Метод выравнивающий элемент в зависимости от того, повернут он или нет
        /// </summary>
        public void CorrectHeight()
        {
            // Both branches give the cross size the builder's maximum height, because GetMaxWidth
            // on a rotated field returns GfxBuilder.GetMaxHeight.
            if (Rotated)
                Width = GetMaxWidth();
            else
                Height = GetMaxHeight();
        }
    }
}
