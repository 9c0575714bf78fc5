using System;

namespace Veldenia.Models.Attributes
{
    /// <summary>
    /// Names the member path(s), comma separated, that a column showing this property sorts by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SortAttribute : Attribute
    {
        public SortAttribute(string sortMemberPath)
        {
            SortMemberPath = sortMemberPath;
        }

        public string SortMemberPath { get; }
    }
}
