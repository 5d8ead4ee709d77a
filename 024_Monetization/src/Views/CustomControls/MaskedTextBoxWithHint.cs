using System.Linq;
using System.Windows.Input;

namespace Monetization.Views.CustomControls
{
    /// <summary>
    /// A text box that takes a digit for each '#' of its mask and nothing else.
    /// </summary>
    public class MaskedTextBoxWithHint : TextBoxWithHint
    {
        public string Mask { get; set; }

        public bool CanDelete { get; set; }

        public bool SingleCharReplacement { get; set; }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var digits = Mask?.Count(x => x == '#') ?? int.MaxValue;
            var replaced = SingleCharReplacement ? SelectionLength : 0;
            if (!e.Text.All(char.IsDigit) || Text.Length - replaced + e.Text.Length > digits)
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!CanDelete && (e.Key == Key.Back || e.Key == Key.Delete))
                e.Handled = true;
            base.OnPreviewKeyDown(e);
        }
    }
}
