/*
 * Holds a named file's raw bytes attached to one template, linked through TemplateID and its
 * navigation property.
 */
namespace Veldenia.Models
{
    public class EM_TemplateFiles
    {
        public int ID { get; set; }
        public int TemplateID { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }

        public virtual EM_Template EM_Template { get; set; }
    }
}
