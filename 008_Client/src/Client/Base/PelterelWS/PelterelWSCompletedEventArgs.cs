using System;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Client.Base.PelterelWS
{
    // Results of the licence web service's asynchronous calls (Web Reference proxy event args).

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public class PelterelWSCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly object[] _results;

        public PelterelWSCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            _results = results;
        }

        /// <summary>
        /// Throws the call's error, if any, before the result is read.
        /// </summary>
        public T Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (T)_results[0];
            }
        }
    }

    public class CheckExpiration1CompletedEventArgs : PelterelWSCompletedEventArgs<bool> { public CheckExpiration1CompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class CheckExpirationCompletedEventArgs : PelterelWSCompletedEventArgs<bool> { public CheckExpirationCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class CheckNameChangedCompletedEventArgs : PelterelWSCompletedEventArgs<bool> { public CheckNameChangedCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetAccountInfoCompletedEventArgs : PelterelWSCompletedEventArgs<string> { public GetAccountInfoCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetExpiryDateCompletedEventArgs : PelterelWSCompletedEventArgs<DateTime> { public GetExpiryDateCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetFullAccountInfoCompletedEventArgs : PelterelWSCompletedEventArgs<string> { public GetFullAccountInfoCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class GetLastReleaseDateCompletedEventArgs : PelterelWSCompletedEventArgs<DateTime> { public GetLastReleaseDateCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
    public class SynchronizeWithUpdateServerCompletedEventArgs : PelterelWSCompletedEventArgs<bool> { public SynchronizeWithUpdateServerCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
}
