using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Client.Base.PelterelWS
{
    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void CheckExpiration1CompletedEventHandler(object sender, CheckExpiration1CompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void CheckExpirationCompletedEventHandler(object sender, CheckExpirationCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void CheckNameChangedCompletedEventHandler(object sender, CheckNameChangedCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetAccountInfoCompletedEventHandler(object sender, GetAccountInfoCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetExpiryDateCompletedEventHandler(object sender, GetExpiryDateCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetFullAccountInfoCompletedEventHandler(object sender, GetFullAccountInfoCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetLastReleaseDateCompletedEventHandler(object sender, GetLastReleaseDateCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void SynchronizeWithUpdateServerCompletedEventHandler(object sender, SynchronizeWithUpdateServerCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UpdateReleaseDateCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
