/*
 * Builds connected servers and sources from credentials read from the environment, shows controls
 * on a form, and queries the catalog over its own connection. It also answers modal message boxes
 * and calls protected event methods for the tests. Server and Source build new objects on each
 * call. Any call that may show a message box must run inside Answering, or the test blocks on the
 * box.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace LizardControls.Tests
{
    /// <summary>
    /// Joins the controls to the SQL Server stand-in as a caller's program does, with the settings
    /// that run.sh exports, and closes the message boxes a test expects.
    /// </summary>
    static class Lizard
    {
        /// <summary>
        /// These are read once, when the class is first used. The fallback applies only when a
        /// variable is unset; an empty value is kept as it is.
        /// </summary>
        public static string Login = Setting("LIZARD_LOGIN", "lizard");
        public static string Password = Setting("LIZARD_PASSWORD", "Lizard#2026");

        static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        public static lizardServer Server()
        {
            var server = new lizardServer();
            server.UserID = Login;
            server.Password = Password;
            server.InitialCatalog = "Lizard";
            server.Connect = true;
            // Building the string here lets Scalar use SqlConnectionString straight away.
            server.BuildConnectionString();
            return server;
        }

        public static lizardSQLSource Source()
        {
            var source = new lizardSQLSource();
            source.ServerSource = Server();
            source.sqlConnect = true;
            return source;
        }

        public static object Scalar(string sql)
        {
            // This separate connection checks what the controls wrote, outside their own session.
            using (var connection = new SqlConnection(Server().SqlConnectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        public static Form Form(params Control[] controls)
        {
            var form = new Form();
            form.Controls.AddRange(controls);
            // Controls are shown on a real form because some of them fail without one, as the
            // logon test checks.
            form.Show();
            return form;
        }

        /// <summary>
        /// Runs action and answers each message box it shows with answer; returns their texts.
        /// </summary>
        public static List<string> Answering(DialogResult answer, Action action)
        {
            var texts = new List<string>();
            // A Forms timer ticks on the UI thread, which keeps pumping messages while a modal box
            // is open, so the tick can find that box and close it.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        texts.Add(MessageText(f));
                        f.DialogResult = answer;
                        break;
                    }
            };
            timer.Start();
            // The finally stops the timer even when the action or an assert inside it throws, so
            // it cannot answer boxes from later tests.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        static string MessageText(Form box)
        {
            // Reads the message body from a private field by reflection. If that field is absent,
            // the caption is returned instead.
            var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? (string)field.GetValue(box) : box.Text;
        }

        public static void Raise(Control control, string method, EventArgs e)
        {
            // Looks up the non-public method whose single parameter is exactly the runtime type of
            // e, so a KeyEventArgs finds OnKeyDown(KeyEventArgs).
            control.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }
    }
}
