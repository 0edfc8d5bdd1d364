/*
 * Exposes one FontItem, held in the SetFont dependency property, to a font picker. Each instance
 * lists the installed font families as FontSelection objects, and SelectedFont maps between that
 * list and the FontItem's FontValue string in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Drawing.Text;
using MITANIA.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    public class FontItemViewModel : FrameworkElement
    {

        public FontItem SetFont
        {
            get { return (FontItem)GetValue(SFont); }
            set { SetValue(SFont, value); }
        }

        /// <summary>
        /// Registered under the name "SetFont", matching the CLR wrapper above, so bindings and
        /// GetValue/SetValue use the same property.
        /// </summary>
        public static readonly DependencyProperty SFont =
            DependencyProperty.Register("SetFont", typeof(FontItem),
                typeof(FontItemViewModel));



        public class FontSelection
        {
            public string Name { get; set; }
        }
        /// <summary>
        /// Filled once, when the instance is constructed; this private field is assigned nowhere
        /// else, so fonts installed later do not appear in the list.
        /// </summary>
        private FontSelection[] avilableFonts = GetAvailableFonts();

        public FontItemViewModel.FontSelection SelectedFont
        {
            get
            {
                // Null when no FontItem is bound or when its FontValue matches no installed family
                // name; the match is exact and case-sensitive.
                if (SetFont == null) return null;

                foreach (FontSelection sl in avilableFonts)
                {
                    if (sl.Name == SetFont.FontValue)
                        return sl;
                }

                return null;
            }


            set
            {
                if (SetFont == null)
                    return;
                SetFont.FontValue = value.Name;
            }
        }

        public FontItemViewModel.FontSelection[] AvailableFonts
        {
            get { return avilableFonts; }
        }

        private static FontSelection[] GetAvailableFonts()
        {

            List<FontSelection> fonts = new List<FontSelection>();

            InstalledFontCollection col = new InstalledFontCollection();
            foreach (System.Drawing.FontFamily fa in col.Families)
                fonts.Add(new FontSelection() { Name = fa.Name });

            return fonts.ToArray();
        }

    }
}
