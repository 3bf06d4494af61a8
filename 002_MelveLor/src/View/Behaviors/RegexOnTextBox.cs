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
            // An empty Reg turns filtering off.
            if (string.IsNullOrEmpty(Reg)) return;
            string text = AssociatedObject.Text;
            var ss = AssociatedObject.SelectedText;
            // Typed input replaces the selection, so the selected text is removed before testing.
            if (!string.IsNullOrEmpty(ss)) text = text.Replace(ss, string.Empty);

            // Input is refused when the pattern matches nowhere in the candidate text. An
            // unanchored pattern passes as soon as any part of it matches.
            MatchCollection matched = Regex.Matches(text + e.Text, Reg);
            if (!(matched.Count > 0)) e.Handled = true;
        }
    }
}
