/*
 * Checks that an edit box value does not already exist in a database column by counting matching
 * rows through SqlClient. Validate normalizes the text according to DbType and RemoveChars, then
 * builds a count query that an id column can narrow. It runs the query on a task and posts the
 * result back through the Dispatcher, where a count of zero means valid. GetColumnIdValue prepares
 * the id parameter.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using System.Windows;

    public class EditBoxUniqueBehavior : EditBoxValidationBehavior
    {
        public string ConnectionString { get => (string)GetValue(ConnectionStringProperty); set => SetValue(ConnectionStringProperty, value); }
        public static readonly DependencyProperty ConnectionStringProperty =
            DependencyProperty.Register("ConnectionString", typeof(string), typeof(EditBoxUniqueBehavior));

        public string TableName { get => (string)GetValue(TableNameProperty); set => SetValue(TableNameProperty, value); }
        public static readonly DependencyProperty TableNameProperty =
            DependencyProperty.Register("TableName", typeof(string), typeof(EditBoxUniqueBehavior));

        public string ColumnName { get => (string)GetValue(ColumnNameProperty); set => SetValue(ColumnNameProperty, value); }
        public static readonly DependencyProperty ColumnNameProperty =
            DependencyProperty.Register("ColumnName", typeof(string), typeof(EditBoxUniqueBehavior));

        public DbType DbType { get => (DbType)GetValue(DbTypeProperty); set => SetValue(DbTypeProperty, value); }
        public static readonly DependencyProperty DbTypeProperty =
            DependencyProperty.Register("DbType", typeof(DbType), typeof(EditBoxUniqueBehavior), new PropertyMetadata(DbType.String));

        public object ColumnId { get => GetValue(ColumnIdProperty); set => SetValue(ColumnIdProperty, value); }
        public static readonly DependencyProperty ColumnIdProperty =
            DependencyProperty.Register("ColumnId", typeof(object), typeof(EditBoxUniqueBehavior));

        public string ColumnIdName { get => (string)GetValue(ColumnIdNameProperty); set => SetValue(ColumnIdNameProperty, value); }
        public static readonly DependencyProperty ColumnIdNameProperty =
            DependencyProperty.Register("ColumnIdName", typeof(string), typeof(EditBoxUniqueBehavior));

        /// <summary>
        /// A Double value equal to this number is accepted without querying the database.
        /// </summary>
        public double ExcludedId { get => (double)GetValue(ExcludedIdProperty); set => SetValue(ExcludedIdProperty, value); }
        public static readonly DependencyProperty ExcludedIdProperty =
            DependencyProperty.Register("ExcludedId", typeof(double), typeof(EditBoxUniqueBehavior));

        /// <summary>
        /// When true the id condition uses = instead of !=, so the count is restricted to rows with
        /// that id rather than excluding them.
        /// </summary>
        public bool ColumnIdInvert { get => (bool)GetValue(ColumnIdInvertProperty); set => SetValue(ColumnIdInvertProperty, value); }
        public static readonly DependencyProperty ColumnIdInvertProperty =
            DependencyProperty.Register("ColumnIdInvert", typeof(bool), typeof(EditBoxUniqueBehavior));

        /// <summary>
        /// Every character listed here is stripped from the value before it is compared.
        /// </summary>
        public string RemoveChars { get => (string)GetValue(RemoveCharsProperty); set => SetValue(RemoveCharsProperty, value); }
        public static readonly DependencyProperty RemoveCharsProperty =
            DependencyProperty.Register("RemoveChars", typeof(string), typeof(EditBoxUniqueBehavior));

        public override void Validate()
        {
            try
            {
                // Without a connection, table or column the check is skipped and IsValid keeps its
                // previous value.
                if (string.IsNullOrEmpty(this.ConnectionString) || string.IsNullOrEmpty(this.TableName) || string.IsNullOrEmpty(this.ColumnName))
                {
                    return;
                }

                // Empty text counts as valid without running a query.
                if (string.IsNullOrEmpty(this.AssociatedObject.Text))
                {
                    IsValid = true;
                    return;
                }

                string connectionString, tableName, columnName;
                object columnId;
                string columnIdName;
                bool columnIdInvert;
                string sqlCommand;

                if (this.DbType != DbType.String)
                {
                    double doubleValue = 0;
                    // Text that does not parse under DbType.Double ends validation with IsValid
                    // unchanged. Other non-string types skip these checks.
                    if (this.DbType == DbType.Double && !double.TryParse(this.AssociatedObject.Text, out doubleValue))
                    {
                        return;
                    }

                    if (this.DbType == DbType.Double && doubleValue == this.ExcludedId)
                    {
                        IsValid = true;
                        return;
                    }
                }


                // Types other than DateTime pass the text through as it is.
                string value = null;
                switch (this.DbType)
                {
                    // Dates are reformatted to the fixed form yyyy-MM-dd HH:mm:ss.fff. A date that
                    // does not parse leaves value null, which ends validation below.
                    case DbType.DateTime:
                        if (DateTime.TryParse(this.AssociatedObject.Text, out DateTime dateTime))
                        {
                            value = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                        }
                        break;
                    case DbType.String:
                        value = this.AssociatedObject.Text;
                        break;
                    default:
                        value = this.AssociatedObject.Text;
                        break;
                }

                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(this.RemoveChars))
                {
                    // For example, RemoveChars "-." turns "12-3.4" into "1234".
                    foreach (char removingItem in this.RemoveChars)
                    {
                        value = value.Replace($"{removingItem}", string.Empty);
                    }
                }

                if (value == null)
                {
                    return;
                }

                // Property values are copied into locals because the task may run on another
                // thread, where the dependency properties of this object cannot be read.
                connectionString = this.ConnectionString;
                tableName = this.TableName;
                columnName = this.ColumnName;
                columnId = GetColumnIdValue(this.ColumnId);
                columnIdName = this.ColumnIdName;
                columnIdInvert = this.ColumnIdInvert;

                // With a column id the count also filters on ColumnIdName, e.g. "... WHERE
                // C=@value and Id !=@columnId", which leaves that row out. Without one, every row
                // holding the value counts.
                sqlCommand = columnId != null ? $"SELECT count(*) FROM {tableName} WHERE {columnName}=@value and {columnIdName} {(columnIdInvert ? "=" : "!=")}@columnId" : $"SELECT count(*) FROM {tableName} WHERE {columnName}=@value";
                Task task = new Task(() =>
                {
                    int result = 0;
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();
                        using (SqlCommand command = new SqlCommand(sqlCommand, connection))
                        {
                            // The value and the id are passed as parameters, while the table and
                            // column names are part of the query text.
                            command.Parameters.AddWithValue("@value", value);
                            if (columnId != null)
                            {
                                command.Parameters.AddWithValue("@columnId", columnId);
                            }
                            // ExecuteScalar returns count(*) as an int.
                            result = (int)command.ExecuteScalar();
                        }
                        // IsValid is set through the Dispatcher so that it changes on the UI
                        // thread. Any existing row makes the value invalid.
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            IsValid = result == 0;
                        }));
                    }
                });
                // Validate returns before the query finishes, so IsValid updates later.
                task.Start();
            }
            catch (Exception)
            {
            }
        }

        private static object GetColumnIdValue(object columnId)
        {
            // A string wrapped in single quotes is unwrapped and doubled quotes are collapsed, so
            // "'it''s'" becomes "it's" and "''" becomes an empty string. Anything else passes
            // through unchanged.
            if (columnId is string text && text.Length >= 2 && text[0] == '\'' && text[text.Length - 1] == '\'')
            {
                return text.Substring(1, text.Length - 2).Replace("''", "'");
            }

            return columnId;
        }
    }
}
