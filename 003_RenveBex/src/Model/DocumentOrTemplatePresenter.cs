/*
 * Plain data pair of a numeric Id and a display Name.
 */
namespace RenveBex.Model
{
    public class DocumentOrTemplatePresenter
    {
        public int Id { get; set; }


        public string Name { get; set; }
    }
}
