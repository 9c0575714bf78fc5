namespace Veldenia.Models
{
    /// <summary>
    /// Use to create Code dropdown list
    /// </summary>
    public class CodeInfo
    {
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// For example Code "A1" and Description "Visit" give "A1-Visit"; a null part becomes empty
        /// text.
        /// </summary>
        public string Name
        {
            get => Code + "-" + Description;
        }
    }
}
