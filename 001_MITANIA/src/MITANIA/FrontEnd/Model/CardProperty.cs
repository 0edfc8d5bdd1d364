/*
 * Holds the current card's name, orientation and size in static properties shared across the
 * application, and turns them into a grouped list for display. PropertyView builds a four-row list
 * of TextItem entries, all in the "General" category, and wraps it in a collection view grouped by
 * Category.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;

namespace MITANIA.FrontEnd.Model
{
    public class CardProperty
    {
        public static string CardName { get; set; }

        public static string CardOrientation { get; set; }

        public static double CardWidth { get; set; }

        public static double CardHeight { get; set; }

        public static double CardWidthBorder { get; set; }

        public static double CardHeightBorder { get; set; }

        /// <summary>
        /// Rebuilt on every read, so the rows show the static values at that moment. Width and
        /// Height use the current culture, so 85.6 may appear as "85,6".
        /// </summary>
        static List<ViewModel.ControlViewModel> GetProperty
        {
            get
            {
                List<MITANIA.FrontEnd.ViewModel.ControlViewModel> MP = new List<ViewModel.ControlViewModel>();

                Cards.ViewModelBaseSet();

                MITANIA.FrontEnd.Controls.Card.CardTemplate ct = new MITANIA.FrontEnd.Controls.Card.CardTemplate();

                MP.Add(new ViewModel.TextItem { PropertyName = "CARD NAME", TextValue = CardName, Category = "General" });
                MP.Add(new ViewModel.TextItem { PropertyName = "Orientation", TextValue = CardOrientation, Category = "General" });
                MP.Add(new ViewModel.TextItem { PropertyName = "Width", TextValue = CardWidth.ToString(), Category = "General" });
                MP.Add(new ViewModel.TextItem { PropertyName = "Height", TextValue = CardHeight.ToString(), Category = "General" });

                return MP;
            }
        }

        public static ICollectionView PropertyView
        {
            get
            {
                // Each call passes a new list, so a new default view comes back and the Category
                // grouping is added once to each view.
                ICollectionView myView = System.Windows.Data.CollectionViewSource.GetDefaultView(CardProperty.GetProperty);
                myView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                return myView;
            }
        }

    }
}
