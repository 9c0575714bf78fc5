namespace DymoPrint
{
    public partial class App : System.Windows.Application
    {
    }
}
