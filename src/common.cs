/*
 * Static helpers shared by the controls. Two validation routines show a message box for each
 * missing setting and return false when any was missing. String helpers split camel-case names
 * into words, capitalise words, double single quotes, split strings on a token, strip punctuation,
 * and convert text to and from comma-separated hex code values. Factory methods build a new tree
 * view, combo box or list box carrying the data-source settings of an existing one, and a trace
 * writer appends lines to a text file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Data.SqlClient;

namespace LizardControls
{
    public static class common
    {
        /// <summary>
        /// Every check runs instead of stopping at the first failure, so the user gets one message
        /// per missing setting; the result is true only if none was empty. Only an empty string
        /// counts as unset, so a null value passes these checks.
        /// </summary>
        public static bool sqlErrors(lizardServer server, lizardSQLSource _sqlCon, string ctrl)
        {
            bool b = true;

            // check that the correct info is available to connect to the server
            if (server.SqlConnectionString == "")
            {
                System.Windows.Forms.MessageBox.Show(ctrl + ": Connection string not set", "Parameter Not Set");
                b = false;
            }
            if (server.InitialCatalog == "")
            {
                System.Windows.Forms.MessageBox.Show(ctrl + ": Database Name not set", "Parameter Not Set");
                b = false;
            }

            // we need a platform for this work
            if (_sqlCon.SqlStatement == "")
            {
                System.Windows.Forms.MessageBox.Show(ctrl + ": SQL Statement not set", "Parameter Not Set");
                b = false;
            }

            return b;
        }

        /// <summary>
        /// Only a lizardComboBox is checked; any other control returns true without a message.
        /// </summary>
        public static bool dataControlError(Control c, string ctrl)  
        {
            bool b = true;

            if (c is lizardComboBox)
            {
                lizardComboBox l = (lizardComboBox)c;

                if (l.FieldName == "")
                {
                    System.Windows.Forms.MessageBox.Show(ctrl + ": Combo box field name not set", "Parameter Not Set");
                    b = false;
                }

                // The record id field name is required only when the combo box asks for the record
                // id.
                if (l.RecordIdFieldName == "" && l.WantRecordId)
                {
                    System.Windows.Forms.MessageBox.Show(ctrl + ": Record id field name not set", "Parameter Not Set");
                    b = false;
                }

                if (l.SqlDataSource == null)
                {
                    System.Windows.Forms.MessageBox.Show(ctrl + ":  SQL Datasource not set", "Parameter Not Set");
                    b = false;
                }
            }

            return b;
        }
        
        /// <summary>
        /// Turns a prefixed camel-case name into words by first dropping the leading lowercase
        /// characters. Worked example: "txtFirstName" becomes "First Name". An empty string returns
        /// null, because the result starts as null and nothing is appended.
        /// </summary>
        public static string prettyName(string sz)
        {
            bool f = false;
            string s = null;

            if (sz == null)
            {
                return sz;
            }

            string s1 = null;
            int i = 0;

            // Stops at the first character equal to its upper-case form; digits, spaces and other
            // caseless characters also match, so "a1b" stops at "1".
            for (i = 0; i < sz.Length; i++)
            {
                s1 = sz.Substring(i, 1);
                if (s1 == s1.ToUpper())
                {
                    f = true;
                    break;
                }
            }

            // Drops the lowercase prefix, e.g. "txtFirstName" becomes "FirstName"; with no
            // upper-case character at all the whole string is kept.
            if (f)
            {
                sz = sz.Substring(i, sz.Length - (i));
            }

            // Copies the first character as is and puts a space before each later upper-case
            // character: "FirstName" becomes "First Name".
            for (i = 0; i < sz.Length; i++)
            {
                if (i == 0)
                {
                    s1 = sz.Substring(i, 1);
                    s += s1;
                    continue;
                }

                s1 = sz.Substring(i, 1);

                if (s1 == s1.ToUpper())
                {
                    s += " " + s1;
                }
                else
                {
                    s += s1;
                    continue;
                }
            }

            return s;
        }

        /// <summary>
        /// Unlike the one-argument overload, no prefix is stripped: reading begins at start, and
        /// only the character at index 0 is forced to upper case. Worked example: ("firstName", 0)
        /// gives "First Name". A start at or past the end returns null.
        /// </summary>
        public static string prettyName(string sz, int start)
        {
            string s = null;
            string s1 = null;

            if (sz == null)
            {
                return sz;
            }

            for (int i = start; i < sz.Length; i++)
            {
                if (i == 0)
                {
                    s1 = sz.Substring(i, 1);
                    s += s1.ToUpper();
                }
                else
                {
                    s1 = sz.Substring(i, 1);

                    if (s1 == s1.ToUpper())
                    {
                        s += " " + s1;
                    }
                    else
                    {
                        s += s1;
                        continue;
                    }
                }

            }

            return s;
        }

        /// <summary>
        /// Values of two characters or fewer come back unchanged. Otherwise single quotes are
        /// doubled; when the value begins with a quote, its first and last characters are treated
        /// as the enclosing quotes and left alone.
        /// </summary>
        internal static string checkSingleQuote(string value)
        {
            string t = "'";
            string tagged = value;
            if (value.Length <= 2)
            {
                return value;
            }
            // check if user supplied legit tags already
            if (value.IndexOf(t) == 0)
            {
                // Takes the text between the outer quotes: "'O'Brien'" gives "O'Brien", which is
                // swapped for "@", has its quote doubled and is put back, giving "'O''Brien'".
                tagged = tagged.Substring(1, tagged.Length - 2);
                value = value.Replace(tagged,"@");
                tagged = tagged.Replace(t,"''");
                value = value.Replace("@", tagged);
            }
            else
            {
                // Without a leading quote every quote is doubled: "O'Brien" becomes "O''Brien".
                value = value.Replace(t, "''");
            }

            return value;
        }

        /// <summary>
        /// Splits a string on a token. Worked example: "a,b,c" with "," gives {"a","b","c"}; a
        /// string without the token gives a one-element array holding the whole string; an empty
        /// string gives an empty array.
        /// </summary>
        internal static object[] getValues(object sz, string token)
        {
            string[] az = new string[0];
            string s = (string)sz;
            string d = s;

            // Runs only while the token is found past index 0, so a token at the very start ends
            // the split. Exactly one character is removed at the token's position, so the token is
            // expected to be a single character.
            while (s.IndexOf(token) > 0)
            {
                d = s.Substring(0, s.IndexOf(token));
                s = s.Remove(0, s.IndexOf(token) + 1);
                Array.Resize(ref az, az.Length + 1);
                az[az.Length - 1] = d;
            }

            // Adds the text left after the last token; d is still the whole input when no token
            // was found.
            if (d != "")
            {
                Array.Resize(ref az, az.Length + 1);
                az[az.Length - 1] = s;
            }

            return az;
        }

        /// <summary>
        /// Returns the text before the first token: "ab:cd" gives "ab". When the token is absent,
        /// IndexOf returns -1 and Substring throws.
        /// </summary>
        internal static string getValues(string sz, string token)
        {
            string sz1 = sz;
            return sz1.Substring(0, sz1.IndexOf(token));
        }

        /// <summary>
        /// Returns the text after the first one-character token: "ab:cd" gives "cd"; when the token
        /// is absent, IndexOf + 1 is 0 and the whole string comes back.
        /// </summary>
        internal static string stripValues(string sz, string token)
        {

            string sz1 = sz;
            return sz1.Substring(sz1.IndexOf(token) + 1);
        }

        // gets the server control for hosting form
        internal static lizardServer getAgent(Form f)
        {
            Control c;
            // Searches only the form's direct child controls, not controls nested in panels or
            // other containers, and returns the first lizardServer found or null.
            for (int i = 0; i < f.Controls.Count; i++)
            {
                c = f.Controls[i];
                if (c is lizardServer)
                {
                    lizardServer l = (lizardServer)(object)c;
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a 20 by 20 button at the top-left corner showing the closeArrow resource image;
        /// no Click handler is attached here.
        /// </summary>
        internal static Button closeButton()
        {
            Button b = new Button();
            b.Width = 20;
            b.Height = 20;
            b.Left = 0;
            b.Top = 0;
            b.Image = LizardControls.Properties.Resources.closeArrow;
            b.AutoSize = false;
            return b;
        }

        /// <summary>
        /// Gives the new tree view the source control's SqlDataSource and record-id setting;
        /// nothing else is copied.
        /// </summary>
        internal static lizardTreeView newTreeView(lizardTreeView c)
        {
            lizardTreeView t = new lizardTreeView();
            t.SqlDataSource = c.SqlDataSource;
            t.SqlDataSource.ServerSource = c.SqlDataSource.ServerSource;
            t.SqlDataSource.sqlConnect = c.SqlDataSource.sqlConnect;
            t.SqlDataSource.SqlStatement = c.SqlDataSource.SqlStatement;
            t.WantRecordId = c.WantRecordId;
            return t;
        }

        /// <summary>
        /// Copies the data source, record-id setting, table name, record-id field name and field
        /// name into a fresh combo box.
        /// </summary>
        internal static lizardComboBox newComboBox(lizardComboBox c)
        {
            lizardComboBox l = new lizardComboBox();
            l.SqlDataSource = c.SqlDataSource;
            l.WantRecordId = c.WantRecordId;
            l.TableName = c.TableName;
            l.RecordIdFieldName = c.RecordIdFieldName;
            l.FieldName = c.FieldName;
            return l;
        }

        /// <summary>
        /// Same as newComboBox except that FieldName is not copied.
        /// </summary>
        internal static lizardListBox newListBox(lizardListBox c)
        {
            lizardListBox l = new lizardListBox();
            l.SqlDataSource = c.SqlDataSource;
            l.WantRecordId = c.WantRecordId;
            l.TableName = c.TableName;
            l.RecordIdFieldName = c.RecordIdFieldName;
            return l;
        }
        
        /// <summary>
        /// Each call adds the text plus a newline as UTF-8; the first call creates the file and
        /// later calls append to it.
        /// </summary>
        internal static void writeToFile(string outText)
        {
            string FilePath = @"c:\dev\mycontrols\trace.txt";

            if (!System.IO.File.Exists(FilePath))
            {
                outText += System.Environment.NewLine;
                System.IO.File.WriteAllText(FilePath, outText, System.Text.Encoding.UTF8);
                return;
            }

            outText += System.Environment.NewLine;
            System.IO.File.AppendAllText(FilePath, outText, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Removes every occurrence of each listed character: "O'Brien (Jr)" becomes "OBrien Jr".
        /// </summary>
        internal static string fixString(string value)
        {
            string disallowed = "$#*%,'?()[]{}/\\@-=!<>|";
            for (int i = 0; i < disallowed.Length; i++)
            {
                value = value.Replace(disallowed[i].ToString(), "");
            }

            return value;
        }

        /// <summary>
        /// Reverses ToHex: each comma-separated entry is read as base-16 and turned into its
        /// character, so "48,69" gives "Hi".
        /// </summary>
        internal static string HexToString(string hexValues)
        {
            string s = null;
            hexValues = hexValues.Trim();
            string[] hexValuesSplit = hexValues.Split(',');

            foreach (String hex in hexValuesSplit)
            {
                // Convert the number expressed in base-16 to an integer.
                int value = Convert.ToInt32(hex, 16);
                // Get the character corresponding to the integral value.
                string stringValue = Char.ConvertFromUtf32(value);
                s += stringValue;
            }

            return s;
        }

        /// <summary>
        /// Writes each character's code in upper-case hex followed by a comma, then cuts the final
        /// comma: "Hi" gives "48,69". With empty input z stays null, so the final Substring throws.
        /// </summary>
        internal static string ToHex(string value)
        {
            string z = null;

            string buf = value;
         
            char[] values = buf.ToCharArray();

            foreach (char letter in values)
            {
                // Get the integral value of the character.
                int intValue = Convert.ToInt32(letter);
                // Convert the integer value to a hexadecimal value in string form.
                string hexOutput = String.Format("{0:X},", intValue);

                z += hexOutput;
            }

            return z.Substring(0, z.Length -1);
        }

        // Fixes ALLCAPS or caps lock problem
        public static string PrettyText( string s )
        {
            string n;
            string p = "";

            // Lower-cases everything first, so only the first letter and each letter after a space
            // end up upper case: "HELLO WORLD" gives "Hello World".
            s = s.ToLower();

            for (int i = 0; i < s.Length; i++)
            {

                if ( i == 0 )
                {
                    n = s.Substring(0,1);
                    n = n.ToUpper();
                    p += n;
                    // After writing the capital first letter the index moves on, so the code below
                    // handles the second character in this same pass.
                    i++;
                } // end if

                // Needed for one-character input, where index 1 does not exist: "a" gives "A".
                if (i >= s.Length)
                    break;

                if (s.Substring(i, 1) != " ")
                {
                    p += s.Substring( i, 1 );
                }
                else
                {
                    p += s.Substring(i, 1);

                    // A trailing space has no following letter to capitalise, so it is kept as is.
                    if (i + 1 < s.Length)
                    {
                        n = s.Substring(i + 1, 1);
                        n = n.ToUpper();
                        p += n;
                        i++;
                    }

                } // end if
            }
            return p;
        }
    }
}
