/*
 * WPF pixel-shader effects for tone mapping, a toon look and a zoom blur. Each class loads one
 * compiled shader from a pack URI into a static PixelShader shared by all its instances. It
 * registers its Input brush on sampler register 0 and binds each tunable dependency property to a
 * shader constant register through PixelShaderConstantCallback. Each constructor assigns the
 * shared shader and calls UpdateShaderValue for every property, so the default values reach the
 * shader before any property is set.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.ComponentModel;

namespace ShaderEffectLibrary
{
    public class ToneMappingEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty
            = RegisterPixelShaderSamplerProperty("Input", typeof(ToneMappingEffect), 0);

        /// <summary>
        /// The indices 0 to 6 given to PixelShaderConstantCallback must match the constant
        /// registers c0 to c6 that ToneMapping.ps reads. A Color arrives in its register as four
        /// components and a Point as two.
        /// </summary>
        public static readonly DependencyProperty ExposureProperty
            = DependencyProperty.Register("Exposure", typeof(double), typeof(ToneMappingEffect),
                new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        public static readonly DependencyProperty DefogProperty
            = DependencyProperty.Register("Defog", typeof(double), typeof(ToneMappingEffect),
                new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));

        public static readonly DependencyProperty GammaProperty
            = DependencyProperty.Register("Gamma", typeof(double), typeof(ToneMappingEffect),
                new UIPropertyMetadata(0.454545, PixelShaderConstantCallback(2)));

        public static readonly DependencyProperty FogColorProperty
            = DependencyProperty.Register("FogColor", typeof(Color), typeof(ToneMappingEffect),
                new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(3)));

        public static readonly DependencyProperty VignetteRadiusProperty
            = DependencyProperty.Register("VignetteRadius", typeof(double), typeof(ToneMappingEffect),
                new UIPropertyMetadata(0.35, PixelShaderConstantCallback(4)));

        public static readonly DependencyProperty VignetteCenterProperty
            = DependencyProperty.Register("VignetteCenter", typeof(Point), typeof(ToneMappingEffect),
                new UIPropertyMetadata(new Point(0.5, 0.5), PixelShaderConstantCallback(5)));

        public static readonly DependencyProperty BlueShiftProperty
            = DependencyProperty.Register("BlueShift", typeof(double), typeof(ToneMappingEffect),
                new UIPropertyMetadata(1.0, PixelShaderConstantCallback(6)));

        /// <summary>
        /// The static constructor sets UriSource before any instance exists, so every effect of
        /// this type shares one loaded shader.
        /// </summary>
        private static PixelShader pixelShader = new PixelShader();

        static ToneMappingEffect()
        {
            pixelShader.UriSource = Global.MakePackUri("ShaderSource/ToneMapping.ps");
        }

        public ToneMappingEffect()
        {
            PixelShader = pixelShader;

            // Pushes the registered defaults, such as Gamma 0.454545 and VignetteCenter (0.5,
            // 0.5), into the shader registers. Otherwise the constant callbacks would run only
            // when a property is first set explicitly, and the defaults would never be sent.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(ExposureProperty);
            UpdateShaderValue(DefogProperty);
            UpdateShaderValue(GammaProperty);
            UpdateShaderValue(FogColorProperty);
            UpdateShaderValue(VignetteRadiusProperty);
            UpdateShaderValue(VignetteCenterProperty);
            UpdateShaderValue(BlueShiftProperty);
        }

        /// <summary>
        /// Hidden from designer property grids; the brush supplies the pixels that the shader
        /// samples.
        /// </summary>
        [BrowsableAttribute(false)]
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Each wrapper goes through its dependency property, so setting it triggers the register
        /// callback.
        /// </summary>
        public double Exposure
        {
            get { return (double)GetValue(ExposureProperty); }
            set { SetValue(ExposureProperty, value); }
        }

        public double Defog
        {
            get { return (double)GetValue(DefogProperty); }
            set { SetValue(DefogProperty, value); }
        }

        public double Gamma
        {
            get { return (double)GetValue(GammaProperty); }
            set { SetValue(GammaProperty, value); }
        }

        public Color FogColor
        {
            get { return (Color)GetValue(FogColorProperty); }
            set { SetValue(FogColorProperty, value); }
        }

        public double VignetteRadius
        {
            get { return (double)GetValue(VignetteRadiusProperty); }
            set { SetValue(VignetteRadiusProperty, value); }
        }

        public Point VignetteCenter
        {
            get { return (Point)GetValue(VignetteCenterProperty); }
            set { SetValue(VignetteCenterProperty, value); }
        }

        public double BlueShift
        {
            get { return (double)GetValue(BlueShiftProperty); }
            set { SetValue(BlueShiftProperty, value); }
        }
    }
    
    public class ToonShaderEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty
            = RegisterPixelShaderSamplerProperty("Input", typeof(ToonShaderEffect), 0);

        private static PixelShader pixelShader = new PixelShader();

        static ToonShaderEffect()
        {
            pixelShader.UriSource = Global.MakePackUri("ShaderSource/ToonShader.ps");
            // With HardwareOnly, this effect is never rendered in software; where the GPU cannot
            // run it, WPF skips the effect.
            pixelShader.ShaderRenderMode = ShaderRenderMode.HardwareOnly;
        }

        public ToonShaderEffect()
        {
            PixelShader = pixelShader;

            // Only the sampler needs pushing, since this effect has no constant properties.
            UpdateShaderValue(InputProperty);
        }

        [BrowsableAttribute(false)]
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
    }
    
    public class ZoomBlurEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty
            = RegisterPixelShaderSamplerProperty("Input", typeof(ZoomBlurEffect), 0);
        /// <summary>
        /// Center goes to register c0 and BlurAmount to c1 of ZoomBlur.ps. Center defaults to (0.5,
        /// 0.5) and BlurAmount to 0.0.
        /// </summary>
        public static readonly DependencyProperty CenterProperty
            = DependencyProperty.Register("Center", typeof(Point), typeof(ZoomBlurEffect),
                new UIPropertyMetadata(new Point(0.5, 0.5), PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty BlurAmountProperty
            = DependencyProperty.Register("BlurAmount", typeof(double), typeof(ZoomBlurEffect),
                new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));

        private static PixelShader pixelShader = new PixelShader();

        static ZoomBlurEffect()
        {
            pixelShader.UriSource = Global.MakePackUri("ShaderSource/ZoomBlur.ps");
        }

        public ZoomBlurEffect()
        {
            PixelShader = pixelShader;

            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(BlurAmountProperty);
        }

        [BrowsableAttribute(false)]
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double BlurAmount
        {
            get { return (double)GetValue(BlurAmountProperty); }
            set { SetValue(BlurAmountProperty, value); }
        }
    }
}
