namespace Veldenia.Models
{
    public interface IActivityOrProduct
    {
    }
}
