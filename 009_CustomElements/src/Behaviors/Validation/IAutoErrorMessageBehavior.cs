using System;

namespace CustomElements.Behaviors.Validation
{
    public interface IAutoErrorMessageBehavior
    {
        #region - Wlasciwosci -

        /// <summary>
        /// Okresla czy mozliwe jest zarzadzane walidacja behawioru przez inny taki sam behawior.
        /// </summary>
        bool ManageSameBehaviors { get; }

        /// <summary>
        /// Okresla czy mozliwe jest zarzadzane walidacja przez behawior walidacji asynchronicznej.
        /// </summary>
        bool ManageAsynchronously { get; }

        /// <summary>
        /// Grupa do zarzadzania.
        /// </summary>
        string ManagementGroup { get; }

        /// <summary>
        /// Builds an error message from a string and a value; its arguments are set by the
        /// implementing behaviour.
        /// </summary>
        Func<string, object, string> AutoErrorMessageMethod { get; } 
        #endregion

        #region - Metody -

        /// <summary>
        /// Wlasna walidacja
        /// </summary>
        void OwnValidate();

        #endregion
    }
}
