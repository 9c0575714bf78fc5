using System;
namespace UniversalCommunications
{
    //Передавать в событие сообщение об изменении коммуникатора (обновление login для Авторизации к примеру)
    public class UoModificationEventArgs : EventArgs
    {
        public string ModifierMessage { get; }
        public UoModificationEventArgs(string modifierMessage)
        {
            ModifierMessage = modifierMessage;
        }
    }
}
