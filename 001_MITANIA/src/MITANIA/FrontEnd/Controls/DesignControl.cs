/*
 * A TextBox for a design surface that stores field metadata (field name, mandatory, unique, data
 * type, leading space) as string dependency properties and applies image adjustments to itself.
 * Each adjustment setter stores its raw value, writes a scaled copy into one shared
 * BrightContrastEffect and assigns that effect as Effect. BackgroundImage loads an image brush
 * when the path names an existing file and falls back to white otherwise. These side effects run
 * only through the CLR setters, because a binding or a direct SetValue does not call them.
 */
using AC.AvalonControlsLibrary.Controls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
namespace MITANIA.FrontEnd.Controls
{
    public class DesignControl : TextBox
    {
        /// <summary>
        /// The registered names differ from the field names. No metadata is given, so the string
        /// properties default to null.
        /// </summary>
        private static readonly DependencyProperty CtrId = DependencyProperty.Register("ControlId", typeof(string), typeof(DesignControl));
        private static readonly DependencyProperty BackImage = DependencyProperty.Register("BackgroundImage", typeof(string), typeof(DesignControl));
        /// <summary>
        /// With no metadata, these double properties default to 0 until a setter runs.
        /// </summary>
        private static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(DesignControl));
        private static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(double), typeof(DesignControl));
        private static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(DesignControl));
        private static readonly DependencyProperty ChromaProperty = DependencyProperty.Register("Chroma", typeof(double), typeof(DesignControl));
        private static readonly DependencyProperty SatProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(DesignControl));
        private static readonly DependencyProperty SharpnessProperty = DependencyProperty.Register("Sharpness", typeof(double), typeof(DesignControl));
        private static readonly DependencyProperty TransparencyProperty = DependencyProperty.Register("Transparency", typeof(double), typeof(DesignControl));
        /// <summary>
        /// Hides TextBox.TextWrapping with its own property whose default is Wrap. Its change
        /// callback copies each new value to the base property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(DesignControl), new PropertyMetadata(TextWrapping.Wrap, OnTextWrappingChanged));
        
        private static readonly DependencyProperty MandatoryProperty = DependencyProperty.Register("Mandatory", typeof(string), typeof(DesignControl));
        private static readonly DependencyProperty UniqueProperty = DependencyProperty.Register("Unique", typeof(string), typeof(DesignControl));
        private static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register("FieldName", typeof(string), typeof(DesignControl));
        private static readonly DependencyProperty LeadingSpaceProperty = DependencyProperty.Register("LeadingSpace", typeof(string), typeof(DesignControl));
        private static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(string), typeof(DesignControl));
        /// <summary>
        /// Holds the unscaled size. There is no getter.
        /// </summary>
        private double _fontsize;
        TextBlock textBlock;
        /// <summary>
        /// One effect instance serves all adjustment setters, so setting one adjustment keeps the
        /// values written earlier by the others.
        /// </summary>
        BrightContrastEffect effect = new BrightContrastEffect();
        public DesignControl()
        {
            this.Padding = new Thickness(0);
            this.BorderThickness = new Thickness(0);
            this.AllowDrop = true;
            this.AcceptsReturn = true;
            // Wrap equals the default, so this set causes no value change and raises no callback.
            // That is why the next line sets the base property directly.
            TextWrapping = TextWrapping.Wrap;
            base.TextWrapping = TextWrapping.Wrap;
            textBlock = new TextBlock();
        }
        public string BackgroundImage
        {
            get { return (string)GetValue(BackImage); }
            set
            {
                SetValue(BackImage, value);
                // A null or empty path gives a white background.
                if (value != null && value != "")
                    if (System.IO.File.Exists(value))
                    {
                        // The Uri constructor receives the path unchanged, so the path must be
                        // absolute.
                        this.Background = new ImageBrush(new BitmapImage(new Uri(value)));
                    }
                    else
                        this.Background = Brushes.White;
                else
                    this.Background = Brushes.White;
            }
        }
        public double fontsize
        {
            set
            {
                _fontsize = value;
                // Both sizes are scaled up. For example, 12 becomes 15.
                FontSize = _fontsize * 1.25;
                textBlock.FontSize = _fontsize * 1.25;
            }
        }
        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set
            {
                SetValue(BrightnessProperty, value);
                // Each adjustment is divided by its own factor. For example, Brightness 5 gives
                // 0.5, Chroma 50 gives 2 and Sharpness 250 gives 0.25.
                effect.Brightness = value / 10;
                this.Effect = effect;
            }
        }
        public double Contrast
        {
            get { return (double)GetValue(ContrastProperty); }
            set
            {
                SetValue(ContrastProperty, value);
                effect.Contrast = value / 10;
                this.Effect = effect;
            }
        }
        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set
            {
                SetValue(HueProperty, value);
                effect.Hue = value / 10;
                this.Effect = effect;
            }
        }
        public double Chroma
        {
            get { return (double)GetValue(ChromaProperty); }
            set
            {
                SetValue(ChromaProperty, value);
                effect.Chroma = value / 25;
                this.Effect = effect;
            }
        }
        public double Saturation
        {
            get { return (double)GetValue(SatProperty); }
            set
            {
                SetValue(SatProperty, value);
                effect.Saturation = value / 10;
                this.Effect = effect;
            }
        }
        public double Sharpness
        {
            get { return (double)GetValue(SharpnessProperty); }
            set
            {
                SetValue(SharpnessProperty, value);
                effect.Sharpness = value / 1000;
                this.Effect = effect;
            }
        }
        public double Transparency
        {
            get { return (double)GetValue(TransparencyProperty); }
            set
            {
                SetValue(TransparencyProperty, value);
                effect.Transparency = value / 10;
                this.Effect = effect;
            }
        }
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        private static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DesignControl)d).OnTextWrappingChanged(e);
        }

        protected virtual void OnTextWrappingChanged(DependencyPropertyChangedEventArgs e)
        {
            // Forwards the value to the TextBox property that actually controls line wrapping.
            base.TextWrapping = (TextWrapping)e.NewValue;
            InvalidateArrange();
        }
        /// <summary>
        /// These strings are only stored here. Nothing in this class reads or checks them.
        /// </summary>
        public string Mandatory
        {
            get { return (string)GetValue(MandatoryProperty); }
            set { SetValue(MandatoryProperty, value); }
        }
        public string Unique
        {
            get { return (string)GetValue(UniqueProperty); }
            set { SetValue(UniqueProperty, value); }
        }
        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }
        public string LeadingSpace
        {
            get { return (string)GetValue(LeadingSpaceProperty); }
            set { SetValue(LeadingSpaceProperty, value); }
        }
        public string DataType
        {
            get { return (string)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // When ClipToBounds is off, no layout clip is returned, so the content can draw
            // outside its layout slot.
            return this.ClipToBounds ? base.GetLayoutClip(layoutSlotSize) : null;
        }
        public string FontName
        {
            set { this.FontFamily = new FontFamily(value); }
        }
    }
}
