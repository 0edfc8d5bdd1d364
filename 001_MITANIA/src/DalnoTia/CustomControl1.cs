/*
 * Declares a lookless WPF control whose static constructor ties its default style to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalnoTia
{
    public class CustomControl1 : Control
    {
        static CustomControl1()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomControl1), new FrameworkPropertyMetadata(typeof(CustomControl1)));
        }
    }
}
