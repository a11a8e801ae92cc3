using System;
using System.Linq;
using System.Windows.Forms;
namespace LizardControls
{
    class listScan
    {
        /// <summary>
        /// Completes the combo text from Items by a case-sensitive prefix match, and the first
        /// matching item wins.
        /// </summary>
        public void TrackKeyPress(lizardComboBox cb, char Key)
        {
            if (@global.processKey == false)
            {
                return;
            }
            if (Key == '\r')
            {
                return;
            }
            
            String text;

            // Detect back key (Keys.Back)
            bool backspace = Key == (char)Keys.Back;  // Keys.Delete is not sent by the KeyPress function....

            // With a selection, backspace drops the selected tail, e.g. Text "London" with the
            // caret at 3 becomes "Lon".
            if (backspace && cb.SelectionLength != 0)
            {
                text = cb.Text.Substring(0, cb.SelectionStart);
            }
            else if (backspace)
            {
                // Math.Max keeps backspace at the start of the text from giving a negative length.
                text = cb.Text.Substring(0, Math.Max(cb.SelectionStart - 1, 0));
            }
            else
            {
                text = cb.Text.Substring(0, cb.SelectionStart) + Key;
            }

            // Empty text leaves the combo untouched and _suppressKey unset.
            if (string.IsNullOrEmpty(text))
                return;

            // len is the caret position after this key, e.g. typing 'o' at caret 1 gives 2, so
            // "London" then selects "ndon".
            int len = cb.SelectionStart;
            if (backspace && len > 0)  // user clicked back key
            {
                len--;
            }
            else if (backspace && len == 0)  // user clicked back key
            {
                len = 0;
            }
            else if (!backspace)
            {
                len++;  // put the start of selection in place for next query
            }

            cb._suppressKey = true;

            if (len == 0)  // all text select by back pressed so clear all text.
            {
                cb.Text = "";
                return;
            }

            bool _found = false;
            // Enumerate entries and check for a match.
            for (int _index = 0; _index < cb.Items.Count; _index++)
            {
                if (cb.Items[_index].ToString().Length >= text.Length && text == cb.Items[_index].ToString().Substring(0, text.Length))
                {
                    cb.Text = cb.Items[_index].ToString();               // complete what is in the ListBox
                    cb.SelectedIndex = _index;
                    _found = true;
                    break;
                }
            }
            if (_found)
            {
                // Selecting the completed tail lets the next keystroke overwrite it.
                cb.SelectionStart = len;
                cb.SelectionLength = cb.Text.Length - len;
            }
            else
            {
                cb.Text = text;
                cb.SelectionStart = text.Length;
            }
        }
    }
}
