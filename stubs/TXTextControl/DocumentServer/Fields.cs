// Stand-in for TX Text Control DocumentServer field adapters (commercial, not served).
namespace TXTextControl.DocumentServer.Fields
{
}
