/*
 * Registers two attached properties that any WPF element can carry: a bool flag defaulting to
 * false and a string defaulting to null. No change callback is registered, so setting either value
 * triggers nothing in this class.
 */
using System.Windows;

namespace VALSAFEN.UI.Shared.Behaviors
{
    public static class ComboBoxCustomTextBehavior
    {
        public static readonly DependencyProperty AttachProperty
            = DependencyProperty.RegisterAttached("Attach", typeof(bool),
            typeof(ComboBoxCustomTextBehavior), new PropertyMetadata(false));
        public static void SetAttach(DependencyObject element, bool value)
        {
            element.SetValue(AttachProperty, value);
        }
        public static bool GetAttach(DependencyObject element)
        {
            // The unboxing cast cannot meet null because the property is typed bool with default
            // false.
            return (bool)element.GetValue(AttachProperty);
        }

        public static readonly DependencyProperty CustomTextProperty
            = DependencyProperty.RegisterAttached("CustomText", typeof(string),
            typeof(ComboBoxCustomTextBehavior), new PropertyMetadata(null));
        public static void SetCustomText(DependencyObject element, string value)
        {
            element.SetValue(CustomTextProperty, value);
        }
        public static string GetCustomText(DependencyObject element)
        {
            // Returns null on elements where the text was never set.
            return (string)element.GetValue(CustomTextProperty);
        }
    }
}
