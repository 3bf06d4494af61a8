/*
 * Rejects typed text in a TextBox when the text it would produce has no match for the pattern in
 * Reg. An empty Reg allows everything.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace MelveLor.View.Behaviors
{
    public sealed class RegexOnTextBox : Behavior<TextBox>
    {
        public string Reg { get; set; }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(Reg)) return;
            // Typed input replaces the selection at the caret, so the candidate text is built there.
            int start = AssociatedObject.SelectionStart;
            string text = AssociatedObject.Text.Remove(start, AssociatedObject.SelectionLength).Insert(start, e.Text);

            // Regex.Matches finds matches anywhere in the text, so only a pattern anchored with ^
            // and $ checks the whole text. With no match, the input is marked handled and never
            // reaches the box.
            MatchCollection matched = Regex.Matches(text, Reg);
            if (!(matched.Count > 0)) e.Handled = true;
        }
    }
}
