/*
 * Base for entities that tell bindings a property changed; subclasses pass the property's name to
 * NotifyPropertyChanged.
 */
using System.ComponentModel;

namespace BackupInfrastructure.Models.AbstractLayer
{
	public abstract class NotifiedEntity : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
