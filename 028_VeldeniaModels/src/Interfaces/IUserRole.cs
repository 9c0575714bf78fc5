namespace Veldenia.Models
{
    public interface IUserRole
    {
    }
}
