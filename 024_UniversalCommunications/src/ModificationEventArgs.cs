/*
 * Event data that hands a NotificationCommand to handlers. The command is set at construction and
 * cannot be changed.
 */
using System;
using UniversalCommunications.Notifications;

namespace UniversalCommunications
{
    public class ModificationEventArgs : EventArgs
    {
        public NotificationCommand ModifierCommand { get; }

        public ModificationEventArgs(NotificationCommand modifierCommand)
        {
            ModifierCommand = modifierCommand;
        }

    }
}
