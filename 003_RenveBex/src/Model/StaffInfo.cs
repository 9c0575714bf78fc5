/*
 * Data holder pairing an optional staff id with a name.
 */
namespace RenveBex.Model
{
    public class StaffInfo
    {
        public int? StaffId { get; set; }
        public string StaffName { get; set; }
    }
}
