/*
 * Lists image formats by extension name, with UNKNOWN at 0 so it is the enum's default value.
 */
namespace CustomTxTextControl.TxControl
{
    public enum ImageType
    {
        UNKNOWN,
        bmp,
        jpg,
        gif,
        tif,
        png,
        emf,
        wmf,
    }
}
