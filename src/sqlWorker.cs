/*
 * Builds and runs SQL for the controls through a lizardControlAgent's SqlDataSource: filling a
 * control group from one row, checking for duplicate rows before an insert, running statements,
 * counting rows and reading a table's last identity value. It also asks the SQL Server system
 * tables for a column's data type and uses that type to format values for display and to choose
 * whether a literal needs quotes. Each reading method follows the same order on its source:
 * newCommand, ExecuteReader, read and get, then terminate. Table and column names go into those
 * queries with single quotes doubled, and control values in duplicate checks go through
 * sqlLiteral.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace LizardControls
{
    internal static class sqlWorker
    {
        // get a recordset from server
        internal static bool getRecord(lizardControlAgent fg, int gIndex)
        {
            int i = 0;
            // gIndex picks one group in fg.gn; every control in that group maps to a column of the
            // group's table.
            int iGroupCount = fg.gn[gIndex].GroupCount;
            string tableName = fg.gn[gIndex].TableName;
            string strSql = "SELECT ";
            string s = "";
            bool nullable = true;
            object t;
            lizardSQLSource sq = new lizardSQLSource();

            // if you wan the record id, only one in a agroup of combo boxes
            // useful for autonumber non-unique id crap
            if (fg.gn[gIndex].WantGroupRecordId)
            {
                // Placed first in the column list; it is later read back by name, so its position
                // does not matter.
                strSql += fg.gn[gIndex].RecordIdFieldName + ", ";
            }

            // Adds one column per control, comma-separated: a record id Id and controls bound to
            // Name and City give "SELECT Id, Name,City FROM T".
            for (i = 0; i < iGroupCount; i++)
            {
                object p = fg.gn[gIndex].Ctrl[i];
                strSql += fg.getColumnName(p);  // get the column name for the control associate with the current agent
                if (i < iGroupCount - 1)
                {
                    strSql += ",";
                }
            }

            strSql += " FROM " + tableName;
            // The stored clause is added after a space exactly as stored, so it has to carry its
            // own WHERE keyword.
            if (fg.gn[gIndex]._sqlWhereForGet != "")
            {
                strSql = strSql + " " + fg.gn[gIndex]._sqlWhereForGet;
            }

            // for debugging
            fg.SqlDataSource.SqlStatement = strSql;
            fg.SqlDataSource.Command = fg.SqlDataSource.newCommand(fg.SqlDataSource.ServerSource, strSql);
            // If no command could be built, the method returns false and the controls are left
            // untouched.
            if (fg.SqlDataSource.Command == null)
                return false;

            if (!fg.SqlDataSource.ExecuteReader(fg.SqlDataSource.Command))
                return false;

            // Only the first row is used; when no row comes back the controls keep their values
            // and the method still returns true.
            if (fg.SqlDataSource.read())
            {
                // get the group parent table record id
                if (fg.gn[gIndex].WantGroupRecordId && fg.gn[gIndex].RecordIdFieldName != "")
                    fg.gn[gIndex].GroupRecordId = int.Parse(fg.SqlDataSource.get(fg.gn[gIndex].RecordIdFieldName));

                for (i = 0; i < iGroupCount; i++)
                {
                    object p = fg.gn[gIndex].Ctrl[i];
                    s = fg.getColumnName(p).ToString();

                    // for checking nullable
                    sq.ServerSource = fg.SqlDataSource.ServerSource;
                    // sq is reused for every column only to carry the server into AllowNull and
                    // getDataType.
                    sq.sqlConnect = true;
                    // Asks the schema whether this column allows NULL and passes the answer to the
                    // control before its value is set.
                    nullable = fg.SqlDataSource.AllowNull(fg.gn[gIndex].TableName, s, sq);
                    fg.setNullable(p, nullable);

                    t = fg.SqlDataSource.get(s);

                    // to apply formatting ....
                    t = setValueByDataType(t, getDataType(sq, s, tableName));

                    // The value has already been formatted by column type, so a money column
                    // holding "1234.5" reaches the control as "1,234.50".
                    fg.ctrlSetValue(p, t);
                }
            }
            // Reached whether or not a row was read, so terminate runs on every path after the
            // reader opened.
            fg.SqlDataSource.terminate();
            return true;
        }

        // as name suggest does an execute sql, ie insert, update, delete or valid sql update/insert/delete/update string
        internal static bool execute(lizardControlAgent fg, string sql)
        {
            // SqlStatement and Command are set, but ExecSQL receives the sql string itself and its
            // result is returned without checking the command.
            fg.SqlDataSource.SqlStatement = sql;
            fg.SqlDataSource.Command = fg.SqlDataSource.newCommand(fg.SqlDataSource.ServerSource, sql);
            return fg.SqlDataSource.ExecSQL(sql);
        }

        // check if record data to be inserted exists - done according to predefined cols
        internal static bool checkDuplicateForInsert(lizardControlAgent agent, string groupName)
        {
            // The group is found by name, and all of the settings below come from that group.
            int groupID = agent.GetControlGroupIndexByName(groupName);
            string sql = "";
            string columns = "";
            string col = "";
            bool bExists = false;
            string sData = "";
            string comparator = " = ";
            bool LIKE = false;
            bool checkAnywhere = agent.gn[groupID].CheckDuplicatesAnywhere;

            string[] retCols = new string[0];

            // LIKE mode changes the comparator and makes the code below insert wildcards into each
            // value.
            if (agent.gn[groupID].CheckDuplicatesForLike )
            {
                comparator = " LIKE ";
                LIKE = true;
            }

            // Cleared first so that a message from an earlier check never carries over.
            agent.duplicateRecordMessage = "";

            // generate the sql string to look for duplicates - used for input
            if (agent.gn[groupID].ColumnToCompareForInsert != "")
            {
                // ColumnToCompareForInsert is a comma-separated column list; the same list is
                // selected, and each column adds one condition to the WHERE clause, with the
                // conditions joined by AND.
                sql = "SELECT ";
                sql += agent.gn[groupID].ColumnToCompareForInsert;
                sql = sql + " FROM " + agent.gn[groupID].TableName + " WHERE ";
                columns = agent.gn[groupID].ColumnToCompareForInsert;

                // Takes columns off the front one at a time; for "Name,City" the loop handles
                // "Name" and leaves "City" for the code after it.
                while (columns.IndexOf(",") > 0)
                {
                    col = columns.Substring(0, columns.IndexOf(","));
                    columns = columns.Remove(0, columns.IndexOf(",") + 1);

                    Array.Resize(ref retCols, retCols.Length + 1);
                    retCols[retCols.Length - 1] = col;

                    sData = agent.getControlValueByColumnName(groupID, col);
                    // The wildcard goes before the last character, so a value arriving as 'Smith'
                    // with its quotes becomes 'Smith%'.
                    if (LIKE)
                        sData = sData.Insert(sData.Length -1, "%");

                    // CheckDuplicatesAnywhere has an effect only in LIKE mode; it adds a wildcard
                    // after the opening character, giving '%Smith%'.
                    if (checkAnywhere)
                    {
                        if ( LIKE ) 
                            sData = sData.Insert(1, "%");
                    }

                    // sqlLiteral keeps a quoted value quoted, leaves a plain number bare and
                    // quotes anything else.
                    sql += col + comparator + sqlLiteral(sData);
                    agent.duplicateRecordMessage += col + " = " + sData + "\r\n";

                    sql += " AND ";
                }

                // Whatever is left after the last comma, or the whole list when there is no comma,
                // becomes the last column and gets a condition without a trailing AND.
                Array.Resize(ref retCols, retCols.Length + 1);
                retCols[retCols.Length - 1] = columns;

                sData = agent.getControlValueByColumnName(groupID, columns);
                if (LIKE)
                    sData = sData.Insert(sData.Length - 1, "%");

                if (checkAnywhere)
                {
                    if (LIKE)
                        sData = sData.Insert(1, "%");
                }

                sql += columns + comparator + sqlLiteral(sData);
                agent.duplicateRecordMessage += columns + comparator + sData + "\r\n";
            }

            // With no compare columns configured, no query is run and the record counts as not
            // duplicate.
            if (retCols.Length == 0)
                return false;

            agent.SqlDataSource.Command = agent.SqlDataSource.newCommand(agent.SqlDataSource.ServerSource, sql);
            if (agent.SqlDataSource.Command != null)
            {
                if (agent.SqlDataSource.ExecuteReader(agent.SqlDataSource.Command))
                {
                    string s = "Possible duplicate record(s) found, ...\r\n\r\n";
                    // Once the reader opens, the message is replaced with a header, and each
                    // matching row then adds one line per compared column.
                    agent.duplicateRecordMessage = s;

                    while (agent.SqlDataSource.read())
                    {

                        for (int i = 0; i < retCols.Length; i++)
                        {
                            agent.duplicateRecordMessage += "- " + retCols[i] + " = " + agent.SqlDataSource.get(retCols[i]) + "\r\n";
                        }
                        
                        // Set only when at least one row is read, so an empty result means no
                        // duplicate.
                        bExists = true;
                    }
                }
                agent.SqlDataSource.terminate();
            }
            
            // With no match the message is cleared; otherwise it is also copied to
            // global.lastError for later display.
            if ( !bExists )
                agent.duplicateRecordMessage = "";
            else
                global.lastError = agent.duplicateRecordMessage;

            return bExists;
        }

        internal static bool ExecSql(lizardControlAgent fg, string sql)
        {
            // Unlike execute, this checks that a command was built before running and leaves
            // SqlStatement unchanged.
            bool ret = false;
            fg.SqlDataSource.Command = fg.SqlDataSource.newCommand(fg.SqlDataSource.ServerSource, sql);

            if (fg.SqlDataSource.Command == null)
                return false;

            if (fg.SqlDataSource.ExecSQL(sql))
                ret = true;

            return ret;
        }

        public static int GetRecordCount(lizardControlAgent agent, string sql)
        {
            agent.SqlDataSource.SqlStatement = sql;
            int count = 0;
            agent.SqlDataSource.Command = agent.SqlDataSource.newCommand(agent.SqlDataSource.ServerSource, sql);

            // The query must return a column named "total", for example SELECT COUNT(*) AS total
            // FROM T; the count stays 0 if the command fails or no row comes back.
            if( agent.SqlDataSource.Command != null && agent.SqlDataSource.ExecuteReader(agent.SqlDataSource.Command) )
                if (agent.SqlDataSource.read())
                    count = int.Parse(agent.SqlDataSource.get("total"));
            agent.SqlDataSource.terminate();

            return count;
        }

        internal static int returnLastIdent(lizardControlAgent fg, string table)
        {
            // IDENT_CURRENT gives the last identity value made for the named table in any session;
            // the name goes inside the quotes with its own quotes doubled.
            string sql = "SELECT IDENT_CURRENT('" + quoteLiteral(table) + "') as id";
            // -1 is returned when the command fails or no row is read.
            int ret = -1;
            fg.SqlDataSource.SqlStatement = sql;
            fg.SqlDataSource.Command = fg.SqlDataSource.newCommand(fg.SqlDataSource.ServerSource, sql);
            if (fg.SqlDataSource.Command != null && fg.SqlDataSource.ExecuteReader(fg.SqlDataSource.Command))
                if (fg.SqlDataSource.read())
                    ret = int.Parse(fg.SqlDataSource.get("id"));
            fg.SqlDataSource.terminate();

            return ret;
        }

        // doubles single quotes so a name can sit inside an sql string literal
        private static string quoteLiteral(string value)
        {
            // Null passes straight through; otherwise O'Brien becomes O''Brien.
            if (value == null)
                return value;

            return value.Replace("'", "''");
        }

        // writes a control value as an sql literal: quoted text keeps its quotes, plain numbers stay as they are
        private static string sqlLiteral(string value)
        {
            if (value == null)
                return value;

            // A value already wrapped in quotes keeps its outer pair and has its inner quotes
            // doubled: 'O'Brien' becomes 'O''Brien'.
            if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                return "'" + quoteLiteral(value.Substring(1, value.Length - 2)) + "'";

            decimal number;
            // Parsing uses the invariant culture and the Number style, so "-12" and "1234.50" are
            // written bare.
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return value;

            // Anything else is quoted: Smith becomes 'Smith'.
            return "'" + quoteLiteral(value) + "'";
        }

        // gets a data type as per sql 2000 type given the table name and field name
        internal static object getDataType(lizardSQLSource sq, string field, string tableName)
        {
            object o;
            // A fresh source on the same server is used instead of sq; getRecord calls this while
            // its own reader on fg.SqlDataSource is still being read.
            lizardSQLSource sq1 = new lizardSQLSource();
            sq1.ServerSource = sq.ServerSource;
            sq1.sqlConnect = true;

            string sql = null;

            // Joins objects, columns and types on their ids and type codes; the filter below keeps
            // user tables only (xtype 'U').
            string gSql =
                "SELECT table_name=sysobjects.name, " +
                     "column_name=syscolumns.name, " +
                     "datatype=systypes.name, " +
                     "length=syscolumns.length, " +
                     "allownull=syscolumns.isnullable " +
                "FROM sysobjects " +
                     "JOIN syscolumns ON sysobjects.id = syscolumns.id " +
                     "JOIN systypes ON syscolumns.xtype=systypes.xtype ";

            // Both names sit in quoted literals, so they pass through quoteLiteral.
            string hSql =
                   "WHERE sysobjects.name = '" + quoteLiteral(tableName) + "' " +
                       "AND syscolumns.name = '" + quoteLiteral(field) + "' " +
                       "AND sysobjects.xtype='U' ";

            string iSql = " ORDER BY sysobjects.name,syscolumns.colid";

            sql = gSql + hSql + iSql;

            // setValueByDataType and setToken turn this result into a string with ToString, so a
            // type name such as "varchar" is what they compare.
            o = sq1.GetSqlDataType(sql, sq1);

            sq1.terminate();
            return o;
        }

        // gets a data type as per sql 2000 type given the table name and field name
        internal static object getDataType(lizardSQLSource sq, string field, string tableName, bool token)
        {
            object o;
            // Builds the same system-table query as the three-argument overload on its own fresh
            // source and returns what GetSqlDataType gives.
            lizardSQLSource sq1 = new lizardSQLSource();
            sq1.ServerSource = sq.ServerSource;
            sq1.sqlConnect = true;

            string sql = null;

            string gSql =
                "SELECT table_name=sysobjects.name, " +
                     "column_name=syscolumns.name, " +
                     "datatype=systypes.name, " +
                     "length=syscolumns.length, " +
                     "allownull=syscolumns.isnullable " +
                "FROM sysobjects " +
                     "JOIN syscolumns ON sysobjects.id = syscolumns.id " +
                     "JOIN systypes ON syscolumns.xtype=systypes.xtype ";

            string hSql =
                   "WHERE sysobjects.name = '" + quoteLiteral(tableName) + "' " +
                       "AND syscolumns.name = '" + quoteLiteral(field) + "' " +
                       "AND sysobjects.xtype='U' ";

            string iSql = " ORDER BY sysobjects.name,syscolumns.colid";
            
            sql = gSql + hSql + iSql;
            
            o = sq1.GetSqlDataType(sql, sq1);

            sq1.terminate();
            return o;
        }

        // returns a string with the sql correctly fromatted according to dataype and what datatype an sql token is needed or nor
        internal static string getDataValueByType(lizardSQLSource source, string field, string tableName, string value, bool getToken)
        {
            string sql = null;
            string t = null;
            string d = null;
            string q = null;

            // Unlike getDataType, this runs the type query on the caller's source rather than a
            // new one.
            if (source != null)
            {
                source.sqlConnect = true;
            }

            string gSql =
                "SELECT table_name=sysobjects.name, " +
                     "column_name=syscolumns.name, " +
                     "datatype=systypes.name, " +
                     "length=syscolumns.length, " +
                     "allownull=syscolumns.isnullable " +
                "FROM sysobjects " +
                     "JOIN syscolumns ON sysobjects.id = syscolumns.id " +
                     "JOIN systypes ON syscolumns.xtype=systypes.xtype ";

            string hSql =
                   "WHERE sysobjects.name = '" + quoteLiteral(tableName) + "' " +
                       "AND syscolumns.name = '" + quoteLiteral(field) + "' " +
                       "AND sysobjects.xtype='U' ";

            string iSql = " ORDER BY sysobjects.name,syscolumns.colid";

            sql = gSql + hSql + iSql;

            // The cast requires GetSqlDataType to return a string here.
            d = (string)source.GetSqlDataType(sql, source);
            value = setValueByDataType(value, d);

            // With getToken the formatted value is wrapped in the quote from setToken: a varchar
            // "abc" gives "'abc'", an int "5" stays 5, and a money "1234.5" gives "'1,234.50'".
            if (getToken)
            {
                q = setToken(d);
                t = q + value + q;
            }
            else
            {
                t = value;
            }

            return t;
        }

        /// <summary>
        /// Parses the value's text into a DateTime and writes it as year/month/day with no zero
        /// padding, so month 3 and day 5 end in "/3/5".
        /// </summary>
        internal static  string dateToSqlFormat(object t)
        {
            string szConvertedDate = "";
            DateTime dt;
            DateTimeConverter x = new DateTimeConverter();

            dt = (DateTime)x.ConvertFromString(t.ToString());

            int xyear = dt.Year;

            szConvertedDate = xyear.ToString();
            szConvertedDate = "" + szConvertedDate + "/" + dt.Month.ToString();
            szConvertedDate = "" + szConvertedDate + "/" + dt.Day.ToString();

            return szConvertedDate;
        }

        /// <summary>
        /// Only "int", "float" and "bit" get no quote; every other name, including "decimal" and
        /// "money", gets a single quote, the same as the listed text and date types.
        /// </summary>
        internal static string setToken(object dataType)
        {
            string s = "";

            switch (dataType.ToString())
            {
                case "int":
                case "float":
                case "bit":
                    s = "";
                break;

                case "varchar":
                case "text":
                case "datetime":
                    s = "'";
                break;

                default:
                    s = "'";
                    break;
            }

            return s;
        }

        /// <summary>
        /// c must be a string for every listed type except datetime, which goes through ToString.
        /// Types not listed, such as smallint or bigint, keep the input's text; an empty value
        /// (a NULL column) stays empty.
        /// </summary>
        internal static string setValueByDataType(object c, object dataType)
        {
            string value = "";

            string szDataType;

            szDataType = dataType.ToString();
            // Convert.ToString turns null into an empty string, so null input also comes back as
            // "".
            if (Convert.ToString(c) == "")
                return value;

            switch (szDataType)
            {
               case "int":
                    value = (string)c;      // for text boxes only, as the text box manager sets it as a string
               break;

                case "numeric":
                case "decimal":
                case "float":
                case "real":
                case "double":
                case "money":
                case "smallmoney":
                    // The custom format uses the current culture's separators and forces two
                    // decimals and at least one integer digit: "1234.5" gives "1,234.50" and "0.5"
                    // gives "0.50".
                    value = double.Parse((string)c).ToString("###,###,##0.00");
                    break;

                case "bit":     // last time i used this it was set to 1 for true in *nix/win system
                    // bool.Parse accepts only "True" or "False", in any case and with surrounding
                    // whitespace; "1" or "0" throws FormatException.
                    value = bool.Parse((string)c).ToString();
                    break;

                case "char":
                case "varchar":
                case "nvarchar":
                case "nchar":
                case "text":
                    value = (string)c;      // for text boxes only, as the text box manager sets it as a string
                break;
                
                case "datetime":
                    // The text is parsed and rewritten as a short date in the current culture,
                    // dropping the time part.
                    value = DateTime.Parse(c.ToString()).ToShortDateString();
                break;

                default:
                    // Any other type, such as smallint or bigint, keeps the input's text.
                    value = Convert.ToString(c);
                break;
            }
            // end native sql data types 

            return value;
        }

        // gets and load the databases, tables and fields from the selected table
        // or at least loads the result of the sql into a string array
        internal static string[] loadFromDatabaseWhat(string tableName, lizardServer server, global.dbRequest r)
        {
            // The result always starts with the "(none)" placeholder, followed by one entry per
            // row: tables A and B give {"(none)","A","B"}.
            string[] returnData = { "(none)" };
            string name = null;
            string sql = null;
            lizardSQLSource lsq = new lizardSQLSource();
            lsq.ServerSource = server;
            lsq.sqlConnect = true;

            if (r == global.dbRequest.databases)
            {
                name = "name";
                // Database ids 1 to 4 are SQL Server's system databases, so only user databases
                // are listed.
                sql = "select * from sys.databases where database_id > 4 order by name";
            }

            if (r == global.dbRequest.table)
            {
                name = "table_name";
                // Lists user tables only, ordered by name.
                sql = "SELECT table_name=sysobjects.name FROM sysobjects WHERE sysobjects.xtype='U' ORDER BY name";
            }

            if (r == global.dbRequest.fields)
            {
                name = "column_name";
                // Lists the given table's columns in their defined order; only the column_name
                // value goes into the result.
                sql = "SELECT column_name=syscolumns.name, datatype=systypes.name, ";
                sql += "length=syscolumns.length, allownull=syscolumns.isnullable ";
                sql += "FROM sysobjects JOIN syscolumns ON sysobjects.id = syscolumns.id ";
                sql += "JOIN systypes ON syscolumns.xtype=systypes.xtype ";
                sql += "WHERE sysobjects.xtype='U' AND sysobjects.name = '" + quoteLiteral(tableName) + "'";
                sql += " ORDER BY sysobjects.name,syscolumns.colid";
            }

            // If the source does not report itself connected after sqlConnect was set, only the
            // placeholder is returned.
            if (!lsq.sqlConnect)
            {
                return returnData;
            }
            
            lsq.Command = lsq.newCommand(server, sql);
            if (lsq.Command != null && lsq.ExecuteReader(lsq.Command))
            {
                // Grows the array by one per row and reads the column chosen by the request type.
                while (lsq.read())
                {
                    Array.Resize(ref returnData, returnData.Length + 1);
                    returnData[returnData.Length - 1] = lsq.get(name);
                }

                lsq.terminate();
            }

            return returnData;
        }

    }

}
