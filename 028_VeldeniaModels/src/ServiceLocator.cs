/*
 * Holds a service locator code, description and integer Status. Two unmapped helpers add an
 * availability flag over Status and a hyphen-joined code and description.
 */
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class ServiceLocator : AbstractEntity
    {
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsAvailable
        {
            // Only a Status of 1 reads as true. The setter writes just 1 or 0 and raises change on
            // every set.
            get => Status == 1;
            set
            {
                Status = value ? 1 : 0;
                RaisePropertyChanged();
            }
        }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string FullName => $"{ServiceLocatorCode}-{ServiceLocatorDescription}";
        public int ServiceLocatorID { get; set; }
        public string ServiceLocatorCode { get; set; }
        public string ServiceLocatorDescription { get; set; }
        public int Status { get; set; }
    }
}
