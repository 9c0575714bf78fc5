/*
 * Binds a configuration section to a collection of process elements keyed by Name, each with
 * required Assembly and Type strings and optional start and end dates and restart limits. The
 * optional attributes are held as raw strings and converted only in the public getters. An absent
 * or empty value therefore reads as null, and a malformed one throws when the property is read,
 * not when the section loads.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace UniversalInfrastructure.ConfigurationModel
{
	/// <summary>
	/// The &lt;ProcessSettings&gt; section: one &lt;Process Name="" Assembly="" Type="" /&gt; element per service process.
	/// </summary>
	public class ProcessSection : ConfigurationSection
	{
		[ConfigurationProperty("", IsDefaultCollection = true)]
		[ConfigurationCollection(typeof(Process), AddItemName = "Process")]
		public ProcessCollection Processes => (ProcessCollection)base[""];
	}

	public class ProcessCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement() => new Process();

		/// <summary>
		/// Name is the element key of the collection, so processes are identified by it.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element) => ((Process)element).Name;

		public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

		protected override string ElementName => "Process";
	}

	/// <summary>
	/// A service process: the AbstractServiceProcess type to load, its dates of use and its watchdog limits.
	/// Dates and numbers left out of the element are null.
	/// </summary>
	public class Process : ConfigurationElement
	{
		[ConfigurationProperty("Name", IsRequired = true, IsKey = true)]
		public string Name => (string)base["Name"];

		/// <summary>
		/// Path of the assembly that holds Type.
		/// </summary>
		[ConfigurationProperty("Assembly", IsRequired = true)]
		public string Assembly => (string)base["Assembly"];

		[ConfigurationProperty("Type", IsRequired = true)]
		public string Type => (string)base["Type"];

		[ConfigurationProperty("StartUsing")]
		private string StartUsingValue => (string)base["StartUsing"];
		/// <summary>
		/// Parsed with the invariant culture, so the text must follow invariant date formats
		/// whatever the machine's regional settings.
		/// </summary>
		public DateTime? StartUsing => string.IsNullOrEmpty(StartUsingValue) ? (DateTime?)null : DateTime.Parse(StartUsingValue, CultureInfo.InvariantCulture);

		[ConfigurationProperty("EndUsing")]
		private string EndUsingValue => (string)base["EndUsing"];
		public DateTime? EndUsing => string.IsNullOrEmpty(EndUsingValue) ? (DateTime?)null : DateTime.Parse(EndUsingValue, CultureInfo.InvariantCulture);

		[ConfigurationProperty("RestartDelay")]
		private string RestartDelayValue => (string)base["RestartDelay"];
		public int? RestartDelay => ToInt(RestartDelayValue);

		[ConfigurationProperty("NumberMissedIntervalsToRestart")]
		private string NumberMissedIntervalsToRestartValue => (string)base["NumberMissedIntervalsToRestart"];
		public int? NumberMissedIntervalsToRestart => ToInt(NumberMissedIntervalsToRestartValue);

		[ConfigurationProperty("NumberMissedIntervalsToStop")]
		private string NumberMissedIntervalsToStopValue => (string)base["NumberMissedIntervalsToStop"];
		public int? NumberMissedIntervalsToStop => ToInt(NumberMissedIntervalsToStopValue);

		/// <summary>
		/// Shared by the three limits: "3" gives 3, an empty or missing attribute gives null, and
		/// text such as "3.5" makes int.Parse throw FormatException.
		/// </summary>
		private static int? ToInt(string value) => string.IsNullOrEmpty(value) ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
	}
}
