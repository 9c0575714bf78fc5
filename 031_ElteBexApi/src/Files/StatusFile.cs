/*
 * Names the possible states of a file check, starting with None.
 */
namespace ElteBex.Api.Files
{
    public enum StatusFile
    {
        None,
        OldFile,
        SkipFile,
        NewFile,
        NotEqual,
        Equal
    }
}
