namespace Exercises.Uo.Resources
{
    /// <summary>
    /// One piece of a confirm/prompt message (CommonData.Confirm, PromptMessageWithHyperLink): plain text
    /// (bold/italic) or a hyperlink to RefHLink.
    /// </summary>
    public class RunMessage
    {
        public string Text { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool IsHLink { get; set; }
        public string RefHLink { get; set; }
    }
}
