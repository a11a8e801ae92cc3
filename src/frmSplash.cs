/*
 * Builds a fixed-size, centred Yes/No dialog that a caller shows with ShowDialog and then reads
 * the answer from its DialogResult. Enter presses Yes through AcceptButton and Escape presses No
 * through CancelButton.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LizardControls
{
    /// <summary>
    /// The trial prompt a designer shows: Yes registers now, No goes on with the trial.
    /// </summary>
    internal class frmSplash : Form
    {
        public frmSplash()
        {
            Label prompt = new Label();
            Button yes = new Button();
            Button no = new Button();

            prompt.Text = "This copy of LizardControls is not registered. Register now?";
            prompt.SetBounds(12, 12, 290, 40);
            yes.Text = "&Yes";
            // A button with a DialogResult closes a modal form with that result when clicked, so
            // no click handler is needed.
            yes.DialogResult = DialogResult.Yes;
            yes.SetBounds(146, 60, 75, 23);
            no.Text = "&No";
            no.DialogResult = DialogResult.No;
            no.SetBounds(227, 60, 75, 23);

            Text = "LizardControls";
            ClientSize = new Size(314, 95);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            AcceptButton = yes;
            CancelButton = no;
            Controls.AddRange(new Control[] { prompt, yes, no });
        }
    }
}
