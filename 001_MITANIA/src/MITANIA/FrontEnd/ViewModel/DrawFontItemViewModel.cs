/*
 * Exposes a DrawFontItem as the SetFont dependency property and lets a font list bind to it.
 * AvailableFonts lists the installed font family names, and SelectedFont maps between that list
 * and the item's FontValue string.
 */
using MITANIA.FrontEnd.DataAccess;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Drawing.Text;

namespace MITANIA.FrontEnd.ViewModel
{
    public class DrawFontItemViewModel : FrameworkElement
    {
        public static readonly DependencyProperty SFont =
                DependencyProperty.Register("SetFont", typeof(DrawFontItem), typeof(DrawFontItemViewModel));

        public DrawFontItem SetFont
        {
            get { return (DrawFontItem)GetValue(SFont); }
            set { SetValue(SFont, value); }
        }

        public class DrawFontSelection
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Returns the entry from avilableFonts itself, so a list bound to AvailableFonts matches
        /// it by reference; it is null when no item is set or when FontValue names no installed
        /// family.
        /// </summary>
        public DrawFontSelection SelectedFont
        {
            get
            {
                if (SetFont == null)
                    return null;

                foreach (DrawFontSelection fontSelection in avilableFonts)
                {

                    if (fontSelection.Name == SetFont.FontValue)
                    {
                        return fontSelection;
                    }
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
        public DrawFontItemViewModel()
        { }
        /// <summary>
        /// Filled once per instance from the GDI+ InstalledFontCollection, one entry per family, in
        /// the order that collection returns them.
        /// </summary>
        private DrawFontSelection[] avilableFonts = GetAvailableFonts();
        public DrawFontSelection[] AvailableFonts
        {
            get { return avilableFonts; }
        }
        private static DrawFontSelection[] GetAvailableFonts()
        {
            List<DrawFontSelection> fonts = new List<DrawFontSelection>();
            foreach (var family in new InstalledFontCollection().Families)
            {
                fonts.Add(new DrawFontSelection() { Name = family.Name });
            }

            return fonts.ToArray();
        }
    }
}
