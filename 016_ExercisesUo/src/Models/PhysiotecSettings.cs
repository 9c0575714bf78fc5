/*
 * Plain holder for three settings values, with no logic.
 */
namespace Exercises.Uo.Models
{
    public class PhysiotecSettings
    {
        public  string EntityId { get; set; }
        public  string ClmId { get; set; }
        public  int PhysiotecApiType { get; set; }
    }
}
