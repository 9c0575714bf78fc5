using System.Collections.Generic;
using TXTextControl.WPF;

namespace TX_Text_Control_Words
{
    /// <summary>A user known to the document's editable regions.</summary>
    public class UserInfo
    {
        public UserInfo() { }

        public UserInfo(string name, string passwordHash)
        {
            Name = name;
            PasswordHash = passwordHash;
        }

        public string Name { get; set; }
        public string PasswordHash { get; set; }
    }

    /// <summary>Holds the users known to one TextControl.</summary>
    public class UserAccessControl
    {
        public UserAccessControl(TextControl textControl)
        {
            TextControl = textControl;
        }

        public TextControl TextControl { get; }

        public List<UserInfo> KnownUsers { get; } = new List<UserInfo>();
    }

    /// <summary>Shape insertion for one TextControl; the stand-in editor has no shapes.</summary>
    public class Shapes
    {
        public Shapes(TextControl textControl)
        {
            TextControl = textControl;
        }

        public TextControl TextControl { get; }
    }
}
