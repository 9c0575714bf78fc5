/*
 * Base for models that raise PropertyChanged for bindings; RaisePropertyChanged simply forwards to
 * NotifyPropertyChanged, so both behave the same.
 */
using System.ComponentModel;

namespace BackupManagerApp.Models.AbstractLayer
{
	public abstract class NotifiedEntity : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			NotifyPropertyChanged(propertyName);
		}
	}
}
