/*
 * Holds one database's name and the logical name of its data file, raising a property-change
 * notification through the base class each time either value is assigned.
 */
namespace SqlExtensions.MS
{
    public class DatabasePresent : NotifiedEntity
    {
        private string _name;
        private string _logicalFileName;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(@"Name");
            }
        }

        public string LogicalFileName
        {
            get { return _logicalFileName; }
            set
            {
                _logicalFileName = value;
                RaisePropertyChanged(@"LogicalFileName");
            }
        }
    }
}
