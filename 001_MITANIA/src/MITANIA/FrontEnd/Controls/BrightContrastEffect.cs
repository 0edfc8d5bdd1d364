/*
 * Feeds seven picture settings into one pixel shader applied to whatever element carries the
 * effect. Each double dependency property is bound to shader constant register 0 to 6, and Input
 * is sampler register 0. The shader is loaded once for all instances. The constructor pushes every
 * property's current value so the registers hold the defaults before any property changes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace MITANIA.FrontEnd.Controls
{
    /// <summary>
    /// Picture adjustments of a photo, logo or signature: brightness, contrast, hue, saturation,
    /// chroma key, sharpness and transparency, done by the pixel shader BrightContrast.fx.
    /// </summary>
    public class BrightContrastEffect : ShaderEffect
    {
        /// <summary>
        /// A Brush set here is what the shader reads as its source image through sampler register
        /// 0.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(BrightContrastEffect), 0);
        /// <summary>
        /// Defaults are 0.0, except Contrast and Saturation at 1.0. PixelShaderConstantCallback(n)
        /// copies each later change into float constant register n, so the numbers 0 to 6 must
        /// match the registers the shader declares.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(3)));
        public static readonly DependencyProperty ChromaProperty = DependencyProperty.Register("Chroma", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(4)));
        public static readonly DependencyProperty SharpnessProperty = DependencyProperty.Register("Sharpness", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(5)));
        public static readonly DependencyProperty TransparencyProperty = DependencyProperty.Register("Transparency", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(6)));

        /// <summary>
        /// BrightContrast.ps is BrightContrast.fx compiled with fxc (/T ps_2_0 /E main), which only
        /// runs on Windows; a build without it draws the control unchanged.
        /// </summary>
        private static readonly PixelShader shader = LoadShader();

        private static PixelShader LoadShader()
        {
            try
            {
                // The pack URI names the compiled shader by its path inside the MITANIA assembly,
                // so moving the file or changing its build path breaks this lookup.
                return new PixelShader { UriSource = new Uri("pack://application:,,,/MITANIA;component/src/MITANIA/FrontEnd/Controls/BrightContrast.ps") };
            }
            catch (IOException)
            {
                return null;
            }
        }

        public BrightContrastEffect()
        {
            PixelShader = shader;
            // UpdateShaderValue sends a property's current value to its register. The change
            // callbacks fire only when a value changes, so without these calls the defaults would
            // never reach the shader.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(BrightnessProperty);
            UpdateShaderValue(ContrastProperty);
            UpdateShaderValue(HueProperty);
            UpdateShaderValue(SaturationProperty);
            UpdateShaderValue(ChromaProperty);
            UpdateShaderValue(SharpnessProperty);
            UpdateShaderValue(TransparencyProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Bindings, styles and animations set the dependency property directly, so logic added to
        /// these setters would not run for them; the change callback is what updates the shader.
        /// </summary>
        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        public double Contrast
        {
            get { return (double)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }

        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        public double Saturation
        {
            get { return (double)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }

        public double Chroma
        {
            get { return (double)GetValue(ChromaProperty); }
            set { SetValue(ChromaProperty, value); }
        }

        public double Sharpness
        {
            get { return (double)GetValue(SharpnessProperty); }
            set { SetValue(SharpnessProperty, value); }
        }

        public double Transparency
        {
            get { return (double)GetValue(TransparencyProperty); }
            set { SetValue(TransparencyProperty, value); }
        }
    }
}
