/*
 * Two edit-box behaviors that set IsValid from the associated text box's text. One compares it,
 * ignoring case, against a bound list of strings. The other counts matching PresetList rows on a
 * background task and posts the result back through the Dispatcher. Both treat empty text as
 * valid, and both leave IsValid unchanged when their source, the list or the connection string, is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CustomElements.Behaviors.Validation.AbstractLayer;  

namespace TxTemplateLibrary.Behaviors.Validation
{
    public class EditBoxUniqueInCollectionBehavior : EditBoxValidationBehavior
    {
        public override void Validate()
        {
            try
            {
                // A null or empty list returns before touching IsValid, so whatever value it held
                // before stays in place.
                if (ListValues == null || !ListValues.Any()) return;
                if (string.IsNullOrEmpty(AssociatedObject.Text))
                {
                    IsValid = true;
                    return;
                }

                string val = AssociatedObject.Text;

                // Matching OriginalValue lets an unchanged name pass even though it appears in the
                // list. Example: list {"Alpha","Beta"} with OriginalValue "Beta" gives "beta"
                // valid, "ALPHA" invalid, "Gamma" valid.
                IsValid = val.ToLower() == (OriginalValue ?? String.Empty).ToLower() || ListValues.All(v => v.ToLower() != val.ToLower());
            }
            catch (Exception )
            {
            }
        }
    
        public string OriginalValue
        {
            get => (string)GetValue(OriginalValueProperty);
            set => SetValue(OriginalValueProperty, value);
        }

        public List<string> ListValues
        {
            get => (List<string>)GetValue(ListValuesProperty);
            set => SetValue(ListValuesProperty, value);
        }

        public static readonly DependencyProperty OriginalValueProperty =
            DependencyProperty.Register("OriginalValue", typeof(string), typeof(EditBoxUniqueInCollectionBehavior), null);
        public static readonly DependencyProperty ListValuesProperty =
            DependencyProperty.Register("ListValues", typeof(List<string>), typeof(EditBoxUniqueInCollectionBehavior), null);
    }

    public class EditBoxUniquePresetBehavior : EditBoxValidationBehavior
    {
        public override void Validate()
        {
            try
            {
                if (string.IsNullOrEmpty(ConnectionString)) return;
                if (string.IsNullOrEmpty(AssociatedObject.Text))
                {
                    IsValid = true;
                    return;
                }

                string val = AssociatedObject.Text;

                // Values are read into locals before the task starts because dependency properties
                // may only be read on the thread that owns the object.
                var connectionString = ConnectionString;
                var sqlCommand = "SELECT count(*) FROM PresetList WHERE [PresetListCategory]='Text Editor' and [PresetListName]=@name";
                Task t = new Task(() =>
                {
                    int result;
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();

                        using (var command = new SqlCommand(sqlCommand, connection))
                        {
                            command.Parameters.AddWithValue("@name", val);
                            result = (int)command.ExecuteScalar();

                        }
                    }
                    // The task runs off the UI thread, so IsValid is set through the Dispatcher; a
                    // count of zero means the name is unused.
                    Dispatcher.BeginInvoke(new Action(() => IsValid = result==0));
                });
                // Start returns at once, so Validate exits before IsValid changes and a caller
                // reading it immediately sees the previous value.
                t.Start();

            }
            catch (Exception )
            {
            }
        }
    
        public string ConnectionString
        {
            get => (string)GetValue(ConnectionStringProperty);
            set => SetValue(ConnectionStringProperty, value);
        }

        public static readonly DependencyProperty ConnectionStringProperty =
            DependencyProperty.Register("ConnectionString", typeof(string), typeof(EditBoxUniquePresetBehavior), null);
    }
}
