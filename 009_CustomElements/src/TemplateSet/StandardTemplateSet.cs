using System;
using System.Windows;

namespace CustomElements.TemplateSet
{
    /// <summary>
    /// The keys of a screen's templates in one view dictionary; each template is looked up through
    /// the callback (dictionary path, key) when read. A null key gives no template.
    /// </summary>
    public class StandardTemplateSet
    {
        private readonly Func<string, object, DataTemplate> _getViewModelTemplate;

        public string ModelTemplateKey { get; }
        public string ViewTemplateKey { get; }
        public string AddTemplateKey { get; }
        public string EditTemplateKey { get; }
        public string ViewModelUriPath { get; }

        public StandardTemplateSet(string modelTemplateKey = null, string viewTemplateKey = null, string addTemplateKey = null, string editTemplateKey = null,
            string viewModelUriPath = null, Func<string, object, DataTemplate> GetViewModelTemplateCallback = null)
        {
            ModelTemplateKey = modelTemplateKey;
            ViewTemplateKey = viewTemplateKey;
            AddTemplateKey = addTemplateKey;
            EditTemplateKey = editTemplateKey;
            ViewModelUriPath = viewModelUriPath;
            _getViewModelTemplate = GetViewModelTemplateCallback;
        }

        public DataTemplate ModelTemplate => Get(ModelTemplateKey);
        public DataTemplate ViewTemplate => Get(ViewTemplateKey);
        public DataTemplate AddTemplate => Get(AddTemplateKey);
        public DataTemplate EditTemplate => Get(EditTemplateKey);

        private DataTemplate Get(string key) => key == null ? null : _getViewModelTemplate?.Invoke(ViewModelUriPath, key);
    }
}
