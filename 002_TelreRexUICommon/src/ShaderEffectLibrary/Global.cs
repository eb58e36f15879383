using System;

namespace ShaderEffectLibrary
{
    internal static class Global
    {
        /// <summary>
        /// A pack URI for a file built as a resource of this assembly, such as "ShaderSource/ZoomBlur.ps".
        /// </summary>
        public static Uri MakePackUri(string relativeFile)
        {
            var assemblyShortName = typeof(Global).Assembly.GetName().Name;
            return new Uri("pack://application:,,,/" + assemblyShortName + ";component/" + relativeFile, UriKind.Absolute);
        }
    }
}
