using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DalnoTia.Utilities
{
    /// <summary>
    /// Card design helpers: the look and the first size of a control dropped on the card.
    /// </summary>
    public static partial class UtilityFunctions
    {
        /// <summary>
        /// Picture controls (photo, logo, signature, smart card chip) show their placeholder
        /// picture; every other control is see-through, so the card shows behind its text.
        /// </summary>
        public static Brush GetImageBackground(string type)
        {
            switch (type)
            {
                case "PHOTO":
                case "LOGO":
                case "SIGNATURE":
                case "SMART CARD":
                    return new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/MITANIA;component/src/MITANIA/Images/Toolbox/" + type.Replace(" ", "").ToLower() + ".png"))) { Stretch = Stretch.Uniform };
                default:
                    return Brushes.Transparent;
            }
        }

        public static double GetDesignControlHeight(string type, int height)
        {
            switch (type)
            {
                case "PHOTO": return 100;
                case "LOGO": return 60;
                case "SIGNATURE": return 40;
                default: return height;
            }
        }

        public static double GetDesignControlWidth(string type, int width)
        {
            switch (type)
            {
                case "PHOTO": return 80;
                case "LOGO": return 60;
                case "SIGNATURE": return 120;
                default: return width;
            }
        }
    }
}
