/*
 * Drives the logon control the way a user would. Execute fills its server, instance,
 * authentication and catalog lists. Picks on those lists and Enter on the user box then trigger
 * validation and the connection of the shared server in static_worker. Steps that may show a
 * message run inside Answering, and the collected texts show how many boxes appeared and what they
 * said.
 */
using System.Windows.Forms;
using Xunit;

namespace LizardControls.Tests
{
    public class LogonTests
    {
        [Fact]
        public void LogonFillsItsListsAndConnectsTheSharedServerWithASqlLogin()
        {
            var logon = new lizardLogon();
            // Not on a form yet, the lists cannot be filled: that is shown and nobody is signed in.
            Assert.Single(Lizard.Answering(DialogResult.OK, () => logon.Execute = true));
            Assert.False(static_worker.userAuthenticated);
            // Once the control is on a shown form, the same Execute fills the lists.
            var form = Lizard.Form(logon);
            var said = Lizard.Answering(DialogResult.OK, () =>
            {
                logon.Execute = true;
                Assert.Equal("localhost", Box(logon, "cbServer").Items[0]);
                Assert.Equal("LIZARD", Box(logon, "cbInstance").Items[0]);
                // The initial authentication choice leaves the user box disabled, while picking
                // index 1 enables both the user and password boxes.
                Assert.False(logon.Controls["teUser"].Enabled);

                Pick(Box(logon, "cbAuthentication"), 1);
                var user = (lizardTextBox)logon.Controls["teUser"];
                Assert.True(user.Enabled && logon.Controls["tePassword"].Enabled);
                // Enter on the empty user box produces the first collected message.
                Lizard.Raise(user, "OnKeyDown", new KeyEventArgs(Keys.Return));
                user.Text = Lizard.Login;
                logon.Controls["tePassword"].Text = "wrong";
                Lizard.Raise(user, "OnKeyDown", new KeyEventArgs(Keys.Return));
                // With a user name filled in, Enter moves focus to the password box.
                Assert.True(logon.Controls["tePassword"].Focused);

                Pick(Box(logon, "cbServer"), 0);
                logon.Controls["tePassword"].Text = Lizard.Password;
                // The server is still at index 0, so Pick raises the selection event directly.
                // This time, with the right password, the connection succeeds and the Lizard
                // catalog is selected.
                Pick(Box(logon, "cbServer"), 0);
                Assert.Equal("Lizard", Box(logon, "cbCatalog").Text);
                Assert.Contains("Initial Catalog=Lizard;", static_worker.Server.SqlConnectionString);
                Pick(Box(logon, "cbInstance"), 0);
                Pick(Box(logon, "cbCatalog"), 1);
            });

            // Only two boxes appear in all these steps: one for the empty user name and one for
            // the login with the wrong password. The instance and catalog picks and the good login
            // show none.
            Assert.Equal(2, said.Count);
            Assert.Equal("Cannot be empty...", said[0]);
            Assert.Contains("Login failed for user '" + Lizard.Login + "'.", said[1]);
            Assert.True(logon.Connected);
            Assert.Contains("Initial Catalog=Lizard;", static_worker.Server.SqlConnectionString);
            Assert.True(static_worker.userAuthenticated);
            // Cancelled clears the signed-in state.
            logon.Cancelled();
            Assert.False(static_worker.userAuthenticated);
            // Refresh refills the lists, and the form caption names the connected server.
            logon.Refresh();
            Assert.Equal("localhost", Box(logon, "cbServer").Items[0]);
            Assert.Equal("Connected to: localhost", form.Text);

            // Execute again while connected leaves the lists answering.
            logon.Execute = true;
            // This pick runs outside Answering, so it must show no message box, or the test would
            // block.
            Pick(Box(logon, "cbAuthentication"), 0);
            Assert.False(logon.Controls["teUser"].Enabled);
        }

        static lizardComboBox Box(lizardLogon logon, string name)
        {
            return (lizardComboBox)logon.Controls[name];
        }

        // As a user picks with the mouse: the press, then the selection.
        static void Pick(lizardComboBox box, int index)
        {
            Lizard.Raise(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // Setting SelectedIndex to its current value raises no change event, so in that case
            // the handler is called directly.
            if (box.SelectedIndex == index)
                Lizard.Raise(box, "OnSelectedIndexChanged", System.EventArgs.Empty);
            else
                box.SelectedIndex = index;
        }
    }
}
