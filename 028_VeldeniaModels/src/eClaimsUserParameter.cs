namespace Veldenia.Models
{
    /// <summary>
    /// This links a user to an eClaims role through RoleId and carries a per-user availability
    /// flag.
    /// </summary>
    public class eClaimsUserParameter : IUserParameter
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public int RoleId { get; set; }
        public bool IsAvailable { get; set; }

        public virtual User User { get; set; }
        public virtual eClaimsUserRole eClaimsUserRole { get; set; }
    }
}
