using System;

namespace UniversalCommunications
{
    /// <summary>
    /// Передавать в событие имя клиента
    /// </summary>
    public class RegisterEventArgs : EventArgs
    {
        public string ClientName { get; }
        // аргументы для передачи
        public RegisterEventArgs(string clientName)
        {
            ClientName = clientName;//данные для передачи в событие
        }
        
    }
}
