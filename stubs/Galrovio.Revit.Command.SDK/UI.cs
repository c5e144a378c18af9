// Stand-in for the Galrovio SDK's WPF helpers (Braletor.Galrovio.UI): input rules for text boxes.
// Written for this plug-in from what it calls; not the maker's code.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Braletor.Galrovio.UI.Extensions
{
    public static class TextBoxExtensions
    {
        /// <summary>Lets into the text box only typing that leaves text the rule accepts.</summary>
        public static void ControlInput(this TextBox textBox, Func<string, bool> rule) =>
            textBox.PreviewTextInput += (_, e) => e.Handled = !rule(textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
                                                                         .Insert(textBox.SelectionStart, e.Text));

        public static bool EnsureNonNegativeIntegerInput(string text) =>
            int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out _);

        public static void UpdateSourceExplicit(this TextBox textBox) =>
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
    }
}
