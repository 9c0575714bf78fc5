/*
 * Reads a configuration section whose unnamed default collection holds Assembly elements, each
 * keyed by its required Path attribute; the collection creates those elements and uses Path as its
 * lookup key.
 */
using System.Configuration;

namespace UniversalInfrastructure.ConfigurationModel
{
	/// <summary>
	/// The &lt;AssemblySettings&gt; section: one &lt;Assembly Path="" /&gt; element per assembly the service loads before its processes.
	/// </summary>
	public class AssemblySection : ConfigurationSection
	{
		[ConfigurationProperty("", IsDefaultCollection = true)]
		[ConfigurationCollection(typeof(Assembly), AddItemName = "Assembly")]
		public AssemblyCollection Assemblies => (AssemblyCollection)base[""];
	}

	public class AssemblyCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement() => new Assembly();

		protected override object GetElementKey(ConfigurationElement element) => ((Assembly)element).Path;

		/// <summary>
		/// BasicMap with ElementName "Assembly": entries are written directly as Assembly elements
		/// rather than through add, remove and clear directives.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

		protected override string ElementName => "Assembly";
	}

	public class Assembly : ConfigurationElement
	{
		[ConfigurationProperty("Path", IsRequired = true, IsKey = true)]
		public string Path => (string)base["Path"];
	}
}
