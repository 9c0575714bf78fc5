using System.Configuration;

namespace Client.Base.ConfigurationModel
{
    /// <summary>
    /// The &lt;ModuleSettings&gt; section: &lt;Modules&gt;&lt;add Name=".." Assembly=".." Type=".." Description=".."/&gt;&lt;/Modules&gt;.
    /// </summary>
    public class ModuleSection : ConfigurationSection
    {
        [ConfigurationProperty("Modules", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ModuleCollection))]
        public ModuleCollection Modules => (ModuleCollection)base["Modules"];
    }

    public class ModuleCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new Module();

        protected override object GetElementKey(ConfigurationElement element) => ((Module)element).Name;
    }

    /// <summary>
    /// A module entry; a program that is its own single module makes one in code: new Module { Name = ".." }.
    /// </summary>
    public class Module : ConfigurationElement
    {
        [ConfigurationProperty("Name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get => (string)this["Name"];
            set => this["Name"] = value;
        }

        [ConfigurationProperty("Assembly", IsRequired = true)]
        public string Assembly => (string)this["Assembly"];

        [ConfigurationProperty("Type", IsRequired = true)]
        public string Type => (string)this["Type"];

        [ConfigurationProperty("Description")]
        public string Description => (string)this["Description"];
    }
}
