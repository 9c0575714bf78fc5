/*
 * Represents a diagnostic code row and adds in-memory helpers for list views. It provides a group
 * name and a display name that carry Sort hints, a selection flag that raises change events, and a
 * prefix filter that drives IsVisible. Visibility starts as true and changes only when Filter is
 * called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using Veldenia.Models.AbstractLayer;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    public class OhipDiagnosticCode : AbstractEntity
    {
        public OhipDiagnosticCode()
        {
            // Initialized so that the relation collection is never null on a new instance.
            OhipEdtMailboxDiagnosticCodeRelations = new HashSet<OhipEdtMailboxDiagnosticCodeRelation>();
        }

        /// <summary>
        /// Null when the group navigation is not loaded; the Sort hint names the navigation path to
        /// sort by.
        /// </summary>
        [NotMapped]
        [Sort("OhipDiagnosticCodeGroup.GroupName")]
        public string Group => OhipDiagnosticCodeGroup?.GroupName;

        [NotMapped]
        public OhipDiagnosticCodeGroup NotifyGroup
        {
            get => OhipDiagnosticCodeGroup;
            set
            {
                OhipDiagnosticCodeGroup = value;
                RaisePropertyChanged(nameof(NotifyGroup));
            }
        }

        /// <summary>
        /// Shows the code and description separated by one space, and sorts by both columns.
        /// </summary>
        [NotMapped]
        [Sort("Code, Description")]
        public string FullName => Code + " " + Description;

        [NotMapped]
        private bool isSelected;

        [NotMapped]
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Returns when the value is unchanged, so no redundant change event is raised.
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public void Filter(string filterString)
        {
            if (string.IsNullOrEmpty(filterString))
            {
                IsVisible = true;
            }
            else
            {
                // Case-insensitive prefix match under the en-CA culture; Code must be non-null
                // here. For example, the filter "72" keeps "720" and hides "172".
                IsVisible = Code.StartsWith(filterString, ignoreCase: true, new CultureInfo("en-CA"));
            }

            // Raised explicitly because the private IsVisible setter raises nothing on its own.
            RaisePropertyChanged(nameof(IsVisible));
        }

        [NotMapped]
        public bool IsVisible { get; private set; } = true;

        public string Code { get; set; }
        public bool Enabled { get; set; }
        public int GroupId { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }

        public virtual OhipDiagnosticCodeGroup OhipDiagnosticCodeGroup { get; set; }
        public virtual ICollection<OhipEdtMailboxDiagnosticCodeRelation> OhipEdtMailboxDiagnosticCodeRelations { get; set; }
    }
}
