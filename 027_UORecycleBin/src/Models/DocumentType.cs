/*
 * Fixed numeric values 0 to 2 identify documents, templates and external files.
 */
namespace UO_Recycle_Bin.Models;

public enum DocumentType
{
    document = 0,
    template = 1,
    externalFile = 2
}
