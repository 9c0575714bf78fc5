/*
 * Server reply to a CheckCommand poll. ModificationListener compares ModificationNumber with its
 * stored number and, when it is higher, checks ModifierCommand to tell whether this listener made
 * the change.
 */
using System;
using BaseCommunications.Commands.AbstractLayer;

namespace UniversalCommunications.Notifications
{
    /// <summary>
    /// Сервер делает ответ на попытку проверки. 
    /// </summary>
    [Serializable]
    public class CheckResponseCommand : AbstractCommand
    {
        internal NotificationCommand ModifierCommand { get; private set; }
        internal uint ModificationNumber { get; private set; }

        internal CheckResponseCommand(NotificationCommand modifierCommand, uint modificationNumber)
        {
            ModifierCommand = modifierCommand;
            ModificationNumber = modificationNumber;
        }
    }
}
